/*
 * Generates a system-group PDF report through GeneratorPdf against stubbed data-access interfaces,
 * then opens the written file with PdfSharpCore to check it. Generate builds a number of
 * distributed-subwoofer system groups and one array. The rigging and PDF data stubs reach the
 * generator both as constructor arguments and through a service provider. The request always asks
 * for group_1 alone, so the only thing that varies between cases is how many groups the project
 * lists.
 */
using Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using PdfSharpCore.Pdf.IO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.PDF;
using PredictionPDFExport;
using PredictionPDFExport.Models;
using PredictionSystems;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Xunit;

namespace PredictionTests.PredictionPDFExport;

public class GeneratorPdfTests
{
    private static PdfStatus Generate(string path, int systemGroupCount)
    {
        var groups = Enumerable.Range(1, systemGroupCount)
            .Select(i => new SystemGroupDTO { SystemGroupId = "group_" + i, SystemGroupName = "Subs " + i, Configuration = "Distributed Subwoofer Array" })
            .ToList();
        var arrays = new List<LoudSpeakerDTO> { new() { GeneratedLoudSpeakerId = "a_1", Position = 1, NoOfCabinets = 2, SystemGroupLoudSpeakerName = "Sub 1" } };
        // Each key is a method name mapped to its return value. Methods not listed return their
        // type's default, so for example a bool method left out answers false.
        var rigging = Stub<IRiggingPDFData>.With(new()
        {
            ["Initialize"] = true, ["GetAllSystemGroups"] = groups, ["GetSystemGroup"] = groups[0],
            ["GetSystemGroupArrays"] = arrays, ["GetFirstSystemGroupArray"] = arrays[0],
        });
        var pdfData = Stub<IPDFGeneratorDataAccess>.With(new()
        {
            ["GetGroupName"] = "Subs 1", ["GetNumContainers"] = "1", ["GetAllSystemGroupArrays"] = arrays,
        });
        var services = new ServiceCollection().AddSingleton(rigging).AddSingleton(pdfData).BuildServiceProvider();
        var loudspeakers = Stub<ILoudspeakersDataAccess>.With(new() { ["GetSystemGroupsIdLinkedList"] = new LinkedList<string>(groups.Select(g => g.SystemGroupId)) });
        // Property getters are answered through their accessor names, such as
        // get_ActiveProjectName. The project description spans two lines.
        var generator = new GeneratorPdf(rigging, new CreatePdf(), Stub<ISolrozoManager>.With(new() { ["get_ActiveProjectName"] = "Arena", ["get_ProjectDescription"] = "Main hall\nBalcony" }), loudspeakers, services);

        var request = new PdfRequestModel { FullPath = path, SystemGroupDetails = { new SystemGroupDetails { SystemGroupId = "group_1" } } };
        return generator.Generate(request, id => new ArrayPanelInfo { Configuration = Configuration.DistributedSubwooferArray });
    }

    /// <summary>
    /// One listed group gives 2 pages and 33 listed groups give 3, although only group_1 is
    /// requested each time.
    /// </summary>
    [Theory]
    [InlineData(1, 2)]
    [InlineData(33, 3)]
    public void ReportOfOneSystemGroupIsWrittenWithSummaryAndGroupPages(int systemGroupsInProject, int pages)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");

        var status = Generate(path, systemGroupsInProject);

        // The status text is shown as the failure message when HasError is set.
        Assert.False(status.HasError, status.ToString());
        using var document = PdfReader.Open(path, PdfDocumentOpenMode.Import);
        Assert.Equal(pages, document.PageCount);
        Assert.Equal("Venue Synthesis", document.Info.Title);
        // The file is deleted only when every assertion before it passes.
        File.Delete(path);
    }

    [Fact]
    public void PathThatIsNoPdfIsRefusedAndNothingIsWritten()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

        // A .txt path makes Generate report an error, and no file is created at that path.
        Assert.True(Generate(path, 1).HasError);
        Assert.False(File.Exists(path));
    }
}
