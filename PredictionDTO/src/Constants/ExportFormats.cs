namespace PredictionDTO.Constants
{
    /// <summary>
    /// Geometry export formats offered to the front end, by number and name.
    /// </summary>
    public enum ExportFormats
    {
        GCF
    }
}
