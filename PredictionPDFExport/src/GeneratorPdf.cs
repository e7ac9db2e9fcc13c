/*
 * Builds a multi-page PDF report from a request that names system groups. It validates the target
 * path, orders the requested groups by the stored link list and gathers per-group data, then
 * renders an optional summary document and one document per group in parallel into memory streams.
 * The streams are merged by order index into a final document, page numbers are stamped, and the
 * file is saved and opened. Progress and completion messages go through _solrozoManager, and the
 * project name and date are stored in PdfUtility before rendering starts. Errors from any stage
 * come back as a PdfStatus instead of being thrown.
 */
using System.Globalization;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using PredictionDTO.PDF;
using PredictionPDFExport.Generators;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using PredictionPDFExport.Providers;
using PredictionPDFExport.Template;
using PredictionSystems;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Concurrent;

namespace PredictionPDFExport
{
    public class GeneratorPdf : IGeneratePdf
    {
        /// <summary>
        /// Injected rigging data; Generate initializes it with every visible group, and only the
        /// summary page uses it.
        /// </summary>
        private readonly IRiggingPDFData _riggingPdfData;
        private readonly ICreatePdf _createPdf;
        private readonly ISolrozoManager _solrozoManager;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        /// <summary>
        /// Resolves an IRiggingPDFData and an IPDFGeneratorDataAccess once per system group in
        /// CollectSystemGroupData.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        #region Constants

        private readonly string Title = "Venue Synthesis";
        private readonly string Author = "DRADETIA Professional";
        /// <summary>
        /// Passed as the exception's parameter name, so the message carried by PdfStatus contains
        /// it.
        /// </summary>
        private readonly string REQUEST_ERROR = "Request";
        private readonly string FILE_PATH_ERROR = "Invalid file path";
        private readonly string EXTENSION_ERROR = "Invalid file type";

        #endregion

        public GeneratorPdf(IRiggingPDFData riggingPdfData, ICreatePdf createPdf,
            ISolrozoManager solrozoManager, ILoudspeakersDataAccess loudspeakersDataAccess,
            IServiceProvider serviceProvider)
        {
            _riggingPdfData = riggingPdfData;
            _createPdf = createPdf;
            _solrozoManager = solrozoManager;
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Generates the PDF report based on the provided request.
        /// </summary>
        /// <param name="pdfRequest">The request describing the target file and the system groups to export.</param>
        /// <param name="panelInformation">Returns the panel information for a generated loudspeaker id.</param>
        /// <returns>The status of the generation; errors are reported in the status.</returns>
        public PdfStatus Generate(PdfRequestModel pdfRequest,
            Func<string, PredictionDTO.FEResponse.ArrayPanelInfo> panelInformation)
        {
            // Starts without error, then is replaced by the first failing page result or by a
            // wrapped exception.
            PdfStatus status = new PdfStatus();
            // Declared outside the try so the finally block can dispose streams and uninitialize
            // data access even after a failure.
            List<ParallelPdfResult> results = new List<ParallelPdfResult>();
            List<SystemGroupPdfData> systemGroupDataList = new List<SystemGroupPdfData>();

            try
            {
                if (pdfRequest == null) throw new ArgumentNullException(REQUEST_ERROR);
                if (string.IsNullOrWhiteSpace(pdfRequest.FullPath)) throw new ArgumentNullException(FILE_PATH_ERROR);
                // The comparison is case sensitive, so only a lowercase .pdf extension passes.
                if (Path.GetExtension(pdfRequest.FullPath) != ".pdf") throw new ArgumentException(EXTENSION_ERROR);

                List<string> originalLinkListOrder = _loudspeakersDataAccess.GetSystemGroupsIdLinkedList().ToList();
                IEnumerable<string> pdfRequestSystemGroupIds =
                    pdfRequest.SystemGroupDetails.Select(x => x.SystemGroupId);

                // Intersect keeps the stored link-list order and drops duplicates and ids missing
                // from the request, e.g. stored [A, B, C] with requested [C, A, X] gives [A, C].
                List<string> visibleSystemGroupIdsOrder = originalLinkListOrder.Intersect(pdfRequestSystemGroupIds)
                    .ToList();

                // With n visible groups the progress scale is 2n+1 steps and starts at n, e.g. n =
                // 3 gives 7 steps and a first report of 3*100/7 = 42 percent; each finished
                // parallel task then adds one step, so with the summary task the last report is 7
                // of 7.
                int totalSystemGroups = visibleSystemGroupIdsOrder.Count;
                // Total steps = SystemGroups + PDF Generation + Final Save
                int totalSteps = (totalSystemGroups * 2) + 1;
                int currentStep = totalSystemGroups;
                bool includeSummaryPage = false;
                
                // The summary page is produced only when the request has groups and the injected
                // rigging data initializes for the whole visible list.
                if (pdfRequest.SystemGroupDetails.Any() &&
                    _riggingPdfData.Initialize(visibleSystemGroupIdsOrder))
                {
                    includeSummaryPage = true;
                }

                // Groups whose rigging data fails to initialize are left out here and get no
                // pages.
                systemGroupDataList = CollectSystemGroupData(
                    visibleSystemGroupIdsOrder,
                    pdfRequest,
                    panelInformation
                );

                // Apply Header to PDF
                string projectName = _solrozoManager.ActiveProjectName ?? string.Empty;
                // Truncate with ellipsis if length is more than 25
                projectName = projectName.Length > 25 ? projectName.Substring(0, 22) + "..." : projectName;
                // A 30-character project name has just been cut to its first 22 characters plus an
                // ellipsis, 25 in total; invariant culture keeps the month abbreviation
                // independent of the machine locale.
                var date = DateTime.Now.ToString("MMM d, yyyy", CultureInfo.InvariantCulture);
                // Stored in static fields that PdfUtility.GetFooterLeft reads, and set before any
                // page is rendered.
                PdfUtility.SetProjectInfo(projectName, date);

                // Reports the starting progress before any rendering; the returned value is not
                // awaited.
                _solrozoManager.SendMessageAsync(new ExportPdfProgressModel(currentStep, totalSteps,
                    "Generating Pages for all the System Groups",
                    (currentStep * 100) / totalSteps,
                    "prediction.geometry.exportpdfprogress", "SUCCESS", ""));

                results = GenerateAllPdfsInParallel(
                    systemGroupDataList,
                    includeSummaryPage,
                    (string resultName) =>
                    {
                        // The callback runs on parallel worker threads, so the shared counter is
                        // advanced atomically and each message gets its own step number.
                        int completedStep = Interlocked.Increment(ref currentStep);
                        _solrozoManager.SendMessageAsync(new ExportPdfProgressModel(
                            completedStep, 
                            totalSteps,
                            $"Generated page(s) for {resultName}", 
                            (completedStep * 100) / totalSteps,
                            "prediction.geometry.exportpdfprogress", 
                            "SUCCESS", 
                            ""));
                    }
                );

                // The using block disposes the final document whether or not it is saved.
                using (PdfDocument finalDoc = _createPdf.CreateDocument(Title, Author))
                {
                    // ConcurrentBag keeps no order, so results are sorted by OrderIndex; the
                    // summary has -1 and comes first, followed by the groups in visible order.
                    foreach (var res in results?.OrderBy(r => r.OrderIndex))
                    {
                        // The first failing result in that order stops the merge and becomes the
                        // returned status, and nothing is saved, even if later results succeeded.
                        if (res.Status.HasError)
                        {
                            status = res.Status;
                            break;
                        }

                        if (res.PdfStream != null)
                        {
                            ImportPagesFromStream(finalDoc, res.PdfStream);
                        }

                        currentStep++;
                    }

                    if (!status.HasError)
                    {
                        // Numbering runs after every page is merged, so the total is known, e.g.
                        // "Page 2 of 5".
                        AddPageNumbers(finalDoc);
                        finalDoc.Save(pdfRequest.FullPath);

                        // Fire and forget (don't await) to avoid blocking. Exceptions are swallowed if they fail.
                        Task.Factory.StartNew(() =>
                        {
                            ProcessHelper.OpenFileWitDefaultViewer(pdfRequest.FullPath);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Validation errors, and any exception not caught inside the per-document methods,
                // become the returned status instead of propagating.
                status = new PdfStatus(ex);
            }
            finally
            {
                // Runs after success and after failure; if validation failed the list is still
                // empty and nothing happens.
                foreach (var sg in systemGroupDataList)
                {
                    sg.PdfGeneratorDataAccess?.Uninitialize();
                }

                // The memory streams are released only here, after ImportPagesFromStream has read
                // them.
                results?.ForEach(r => r?.PdfStream?.Dispose());
            }

            // Sent after every call, whatever the outcome; the returned status carries any error.
            PredictionDTO.FEResponse.FEResponseDTO fEResponseDTO =
                new PredictionDTO.FEResponse.FEResponseDTO("prediction.geometry.exportpdfprocessed", "SUCCESS", "", null);
            _solrozoManager.SendMessageAsync(fEResponseDTO);
            return status;
        }

        /// <summary>
        /// Builds one SystemGroupPdfData per visible group, in visible order, resolving rigging and
        /// generator data access for each group; Generate uninitializes the generator data access
        /// held in these entries in its finally block.
        /// </summary>
        private List<SystemGroupPdfData> CollectSystemGroupData(
            List<string> visibleSystemGroupIdsOrder,
            PdfRequestModel pdfRequest,
            Func<string, PredictionDTO.FEResponse.ArrayPanelInfo> panelInformation)
        {
            var dataList = new List<SystemGroupPdfData>();
            // Incremented only for groups that are added, so skipped groups leave no gaps, e.g. A,
            // skipped B, and C get indices 0 and 1.
            int orderIndex = 0;

            foreach (var systemGroupId in visibleSystemGroupIdsOrder)
            {
                // Find always matches here, because the visible ids come from intersecting with
                // this same request.
                var systemGroupDetails = pdfRequest.SystemGroupDetails.Find(x => x.SystemGroupId.Equals(systemGroupId));
                IRiggingPDFData riggingPdfData = _serviceProvider.GetService<IRiggingPDFData>();

                // Initialized with only this group's id, so each entry's rigging data describes a
                // single group.
                if (!riggingPdfData.Initialize(new List<string>() { systemGroupDetails.SystemGroupId }))
                {
                    // SystemGroup skipped because array data failed to initialize
                    continue;
                }

                var systemGroup = riggingPdfData.GetSystemGroup();
                var systemGroupArrays = riggingPdfData.GetSystemGroupArrays();
                var firstSystemGroupArray = riggingPdfData.GetFirstSystemGroupArray();

                // The callback is keyed by the first array's generated loudspeaker id; a null
                // result leaves the configuration Unknown below.
                var arrayPanelInfo = panelInformation(firstSystemGroupArray.GeneratedLoudSpeakerId);
                var pdfGeneratorDataAccess = _serviceProvider.GetService<IPDFGeneratorDataAccess>();
                // Initialized from the first array only, and uninitialized later in Generate's
                // finally block.
                pdfGeneratorDataAccess.Initialize(firstSystemGroupArray.UniqueMechanicalId,
                    firstSystemGroupArray.GeneratedLoudSpeakerId);

                // Unknown falls into the standard branch of GenerateSystemGroupPdf, which then
                // uses a SuspendedProvider and the generic page.
                Configuration configuration = Configuration.Unknown;
                if (arrayPanelInfo != null)
                {
                    configuration = arrayPanelInfo.Configuration;
                }

                dataList.Add(new SystemGroupPdfData
                {
                    OrderIndex = orderIndex++,
                    SystemGroupId = systemGroupId,
                    SystemGroupDetails = systemGroupDetails,
                    SystemGroup = systemGroup,
                    SystemGroupArrays = systemGroupArrays,
                    FirstSystemGroupArray = firstSystemGroupArray,
                    ArrayPanelInfo = arrayPanelInfo,
                    IsPSWithAF = systemGroup.IsPointSourceWithAF,
                    Configuration = configuration,
                    PdfGeneratorDataAccess = pdfGeneratorDataAccess,
                    RiggingPdfData = riggingPdfData
                });
            }

            return dataList;
        }

        /// <summary>
        /// Wraps the summary and each group in an action and runs them with at most one action per
        /// processor, collecting results in a thread-safe bag. The callback receives each result's
        /// name as its task finishes, so the order follows completion, not report order.
        /// </summary>
        private List<ParallelPdfResult> GenerateAllPdfsInParallel(
            List<SystemGroupPdfData> systemGroupDataList, 
            bool includeSummary, 
            Action<string> onTaskCompleted = null)
        {
            var results = new ConcurrentBag<ParallelPdfResult>();
            var tasks = new List<Action>();

            if (includeSummary)
            {
                tasks.Add(() => 
                {
                    var res = GenerateSummaryPdf();
                    results.Add(res);
                    onTaskCompleted?.Invoke(res.Name);
                });
            }

            foreach (var data in systemGroupDataList)
            {
                var currentData = data; // Capture variable for closure
                tasks.Add(() => 
                {
                    var res = GenerateSystemGroupPdf(currentData);
                    results.Add(res);
                    onTaskCompleted?.Invoke(res.Name);
                });
            }

            // Execute tasks in parallel
            System.Threading.Tasks.Parallel.ForEach(tasks, 
                new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, 
                task => task());

            // Parallel.ForEach returns only after every action has finished, so the list is
            // complete, but its order is arbitrary.
            return results.ToList();
        }

        /// <summary>
        /// Renders the summary into its own document and returns it as a memory stream; OrderIndex
        /// -1 places it before every group when merging.
        /// </summary>
        private ParallelPdfResult GenerateSummaryPdf()
        {
            var result = new ParallelPdfResult { OrderIndex = -1, Name = "Summary Page", Status = new PdfStatus() };
            PdfDocument summaryDoc = null;

            try
            {
                // Ensure font resolver is initialized
                PredictionCustomFontResolver.Apply();

                summaryDoc = new PdfDocument();
                summaryDoc.Info.Title = Title;
                summaryDoc.Info.Author = Author;

                // Uses the injected rigging data, which Generate initialized with the full visible
                // group list.
                var summaryProvider = new SummaryProvider(_riggingPdfData, _solrozoManager);

                var pageData = CreatePageForDocument(summaryDoc);
                using (var gfx = pageData.gfx)
                {
                    var summaryStatus = new SummaryPdfPage(gfx, pageData.Width, new SummaryPDF(), summaryProvider).Generate();
                    if (summaryStatus.HasError)
                    {
                        // A failed page returns without a stream; the finally block still disposes
                        // the document.
                        result.Status = summaryStatus;
                        return result;
                    }
                }

                // Additional system group pages, 32 system groups per page
                int allSystemGroupCount = summaryProvider.GetAllSystemGroups()?.Count ?? 0;
                // The first summary page covers 32 groups and each extra page 32 more, e.g. 70
                // groups leave 38 and then 6, adding pages with index 1 and 2 before the count
                // drops below zero; 32 or fewer groups add no pages.
                int remainingCount = allSystemGroupCount - 32;
                int pageIndex = 1;

                while (remainingCount > 0)
                {
                    var sgPageData = CreatePageForDocument(summaryDoc);
                    using (var gfx = sgPageData.gfx)
                    {
                        var sgStatus = new SystemGroupPdfPage(gfx, sgPageData.Width, new SystemGroupPDF(), summaryProvider, pageIndex).Generate();
                        if (sgStatus.HasError)
                        {
                            result.Status = sgStatus;
                            return result;
                        }
                    }
                    remainingCount -= 32;
                    pageIndex++;
                }

                // Extract the generated stream so it can be merged into the final document later
                var ms = new MemoryStream();
                // Saved without closing the stream, then rewound so PdfReader reads it from the
                // start during the merge.
                summaryDoc.Save(ms, false);
                ms.Position = 0;
                result.PdfStream = ms;
            }
            catch (Exception ex)
            {
                result.Status = new PdfStatus(ex);
            }
            finally
            {
                // Only the document is disposed; the stream stays in the result until Generate's
                // finally block.
                summaryDoc?.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Renders one group's pages into a separate document. Distributed subwoofer groups get a
        /// main page, plus a positions page when they have more than 24 arrays; other
        /// configurations get an array page followed by a point source, point source with AF, or
        /// generic page.
        /// </summary>
        private ParallelPdfResult GenerateSystemGroupPdf(SystemGroupPdfData sgData)
        {
            // Falls back to a fixed name when the group or its name is null, so progress messages
            // always have text.
            var result = new ParallelPdfResult { OrderIndex = sgData.OrderIndex, Name = sgData.SystemGroup?.SystemGroupName ?? "System Group", Status = new PdfStatus() };
            PdfDocument sgDoc = null;

            try
            {
                PredictionCustomFontResolver.Apply();

                sgDoc = new PdfDocument();
                sgDoc.Info.Title = Title;
                sgDoc.Info.Author = Author;

                // The as-cast yields null when panel info is missing or is not exactly this list
                // type, and providers receive that null as it is.
                var listValue = sgData.ArrayPanelInfo?.PanelInfo as System.Collections.Generic.List<PredictionDTO.FEResponse.SuspendedOrGroundStackArrayPanelInfo>;
                var arrayImages = new ArrayImages
                {
                    TopFrameView = sgData.SystemGroupDetails.AccessoryViewImage,
                    SideView = sgData.SystemGroupDetails.ArraySideViewImage,
                    FrontView = sgData.SystemGroupDetails.ArrayFrontViewImage,
                    MELDAVELView = sgData.SystemGroupDetails.MELDAVELViewImage
                };

                var pdfDataAccess = sgData.PdfGeneratorDataAccess;

                // --- Distributed Subwoofer ---
                if (sgData.Configuration == Configuration.DistributedSubwooferArray)
                {
                    var provider = new DistributedSubwooferProvider(pdfDataAccess, _solrozoManager, arrayImages);

                    var meldavelPageData = CreatePageForDocument(sgDoc);
                    using (var gfx = meldavelPageData.gfx)
                    {
                        var status = new DistributedSubwooferPdfPage(gfx, meldavelPageData.Width, new DistributedSubwooferPDF(), provider).Generate();
                        if (status.HasError) { result.Status = status; return result; }
                    }

                    // E.g. 30 arrays add the positions page and 24 do not.
                    if (sgData.SystemGroupArrays.Count > 24)
                    {
                        var postPageData = CreatePageForDocument(sgDoc);
                        using (var gfx = postPageData.gfx)
                        {
                            var status = new DistributedSubwooferPositionsPdfPage(gfx, postPageData.Width, new DistributedSubwooferPositionsPDF(), provider).Generate();
                            if (status.HasError) { result.Status = status; return result; }
                        }
                    }
                }
                // --- Standard Systems ---
                else
                {
                    // Only suspended and ground stack configurations get their own providers;
                    // point source, Unknown and any other value use the suspended provider.
                    IGenericProvider provider = sgData.Configuration switch
                    {
                        Configuration.SuspendedArray => new SuspendedProvider(pdfDataAccess, listValue, _solrozoManager, arrayImages),
                        Configuration.GroundStackArray => new GroundStackProvider(pdfDataAccess, listValue, _solrozoManager, arrayImages),
                        _ => new SuspendedProvider(pdfDataAccess, listValue, _solrozoManager, arrayImages),
                    };

                    var arrayProvider = new SystemGroupArrayProvider(sgData.RiggingPdfData, pdfDataAccess, _solrozoManager);
                    var arrayPageData = CreatePageForDocument(sgDoc);
                    using (var gfx = arrayPageData.gfx)
                    {
                        var status = new SystemGroupArrayPdfPage(gfx, arrayPageData.Width, new SystemGroupArrayPDF(), arrayProvider).Generate();
                        if (status.HasError) { result.Status = status; return result; }
                    }

                    var genericPageData = CreatePageForDocument(sgDoc);
                    using (var gfx = genericPageData.gfx)
                    {
                        PdfStatus status;
                        // Point source with AF must be tested before plain point source, because
                        // both share the same configuration value.
                        if (sgData.Configuration == Configuration.PointSource && sgData.IsPSWithAF)
                            status = new PointSourceWithAFPdfPage(gfx, genericPageData.Width, new PointSourceWithAFPDF(), provider).Generate();
                        else if (sgData.Configuration == Configuration.PointSource)
                            status = new PointSourcePdfPage(gfx, genericPageData.Width, new PointSourcePDF(), provider).Generate();
                        else
                            status = new GenericPdfPage(gfx, genericPageData.Width, new GenericPDF(), provider, sgData.SystemGroup).Generate();

                        if (status.HasError) { result.Status = status; return result; }
                    }
                }

                // Extract stream
                var ms = new MemoryStream();
                sgDoc.Save(ms, false);
                ms.Position = 0;
                result.PdfStream = ms;
            }
            catch (Exception ex)
            {
                result.Status = new PdfStatus(ex);
            }
            finally
            {
                sgDoc?.Dispose();
            }

            return result;
        }

        #region CreateContinuation + CreateGraphics + Delegation

        /// <summary>
        /// Uses the same Letter portrait setup as CreatePdf.CreatePage; every caller in this class
        /// disposes the returned graphics in a using block.
        /// </summary>
        private (XGraphics gfx, XUnit Width) CreatePageForDocument(PdfDocument pdfDocument)
        {
            PdfPage page = pdfDocument.AddPage();
            page.Size = PageSize.Letter;
            page.Orientation = PageOrientation.Portrait;
            return (XGraphics.FromPdfPage(page), page.Width);
        }

        #endregion

        /// <summary>
        /// Import mode lets the pages be copied into another document, and they are appended in
        /// source order after any pages already in the target.
        /// </summary>
        private void ImportPagesFromStream(PdfDocument targetDoc, MemoryStream pdfStream)
        {
            // A null or empty stream adds no pages.
            if (pdfStream == null || pdfStream.Length == 0) return;

            using (PdfDocument sourceDoc = PdfReader.Open(pdfStream, PdfDocumentOpenMode.Import))
            {
                for (int i = 0; i < sourceDoc.PageCount; i++)
                {
                    PdfPage sourcePage = sourceDoc.Pages[i];
                    targetDoc.AddPage(sourcePage, AnnotationCopyingType.ShallowCopy);
                }
            }
        }

        /// <summary>
        /// Writes "Page i of n" centered in a 20-unit band along the bottom edge of each page.
        /// </summary>
        private void AddPageNumbers(PdfDocument document)
        {
            int totalPages = document.PageCount;
            // The family name goes through the custom resolver registered by CreateDocument, which
            // maps it to the embedded regular face.
            var font = new XFont("TitilliumWeb", 7, XFontStyle.Regular);

            for (int i = 0; i < totalPages; i++)
            {
                PdfPage page = document.Pages[i];
                // Append mode draws on top of the existing page content instead of replacing it.
                using (var gfx = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
                {
                    double width = page.Width;
                    double height = page.Height;
                    // On a Letter page 792 points tall, the band runs from 772 to 792.
                    double footerY = height - 20;

                    var rect = new XRect(0, footerY, width, 20);
                    var text = $"Page {i + 1} of {totalPages}";
                    var format = new XStringFormat
                    {
                        Alignment = XStringAlignment.Center,
                        LineAlignment = XLineAlignment.Center
                    };

                    gfx.DrawString(text, font, XBrushes.Black, rect, format);
                }
            }
        }
    }
}
