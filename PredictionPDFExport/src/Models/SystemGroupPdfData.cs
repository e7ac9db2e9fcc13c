/*
 * Bundles what is needed to render one system group's PDF section: the group, its details and
 * arrays, panel info, configuration, the data-access objects to query, and an index for ordering.
 * It is a plain data holder with no logic, so nothing here ties the first array to the list of
 * arrays.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.PDF;
using PredictionSystems;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace PredictionPDFExport.Models
{
    public class SystemGroupPdfData
    {
        public int OrderIndex { get; set; }
        public string SystemGroupId { get; set; }
        public SystemGroupDetails SystemGroupDetails { get; set; }
        public SystemGroupDTO SystemGroup { get; set; }
        public List<LoudSpeakerDTO> SystemGroupArrays { get; set; }
        public LoudSpeakerDTO FirstSystemGroupArray { get; set; }
        public ArrayPanelInfo ArrayPanelInfo { get; set; }
        public bool IsPSWithAF { get; set; }
        public Configuration Configuration { get; set; }
        public IPDFGeneratorDataAccess PdfGeneratorDataAccess { get; set; }
        public IRiggingPDFData RiggingPdfData { get; set; }
    }
}
