/*
 * Request naming a target path plus images for each system group; the list starts empty, not null.
 */
using System.Collections.Generic;

namespace PredictionDTO.PDF
{
    public class PdfRequestModel
    {
        public string FullPath { get; set; }
        public List<SystemGroupDetails> SystemGroupDetails { get; set; } = new List<SystemGroupDetails>();
    }
}
