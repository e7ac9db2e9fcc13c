/*
 * Carries one generated PDF stream with its name, status and ordering index.
 */
namespace PredictionPDFExport.Models
{
    using System.IO;

    public class ParallelPdfResult
    {
        public int OrderIndex { get; set; }
        public MemoryStream PdfStream { get; set; }
        public PdfStatus Status { get; set; }
        public string Name { get; set; }
    }
}
