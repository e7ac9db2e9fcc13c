/*
 * Records the outcome of a PDF generation: an exception means failure, and no exception means
 * success.
 */
using System;

namespace PredictionPDFExport.Models
{
    public class PdfStatus
    {
        public bool HasError 
        { 
            get { return Error != null; } 
        }

        public Exception Error { get; }

        /// <summary>
        /// No exception is given, so HasError is false.
        /// </summary>
        public PdfStatus() : this(null) { }
        public PdfStatus(Exception ex)
        {
            Error = ex;
        }
    }
}
