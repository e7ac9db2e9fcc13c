/*
 * Internal string table for the import flow: some values are literals defined here, and the rest
 * are PredictionConstants aliases fixed at compile time.
 */
using Utilities;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Statuses, file types, units and event names that ImportHandler sends and compares.
    /// </summary>
    internal static class ProjectConstants
    {
        /// <summary>
        /// Same "SUCCESS" literal that SpatHeadPropertiesHandler passes as the status of its tag
        /// update message.
        /// </summary>
        public const string Success = "SUCCESS";
        public const string Failure = "FAILURE";
        public const string ImportVenue = "venue";
        /// <summary>
        /// Unit strings; "ft" equals the unit that SpatHeadPropertiesHandler assigns after
        /// converting meters to feet.
        /// </summary>
        public const string MetricUnit = "m";
        public const string FeetUnit = "ft";
        public const string PdfExtension = PredictionConstants.PDF_FILEEXTENSION;
        public const string DxfExtension = PredictionConstants.DXF_FILEEXTENSION;
        public const string DwgExtension = PredictionConstants.DWG_FILEEXTENSION;
        public const string SkpExtension = PredictionConstants.SKP_FILEEXTENSION;
        public const string DngExtension = PredictionConstants.DNG_FILEEXTENSION;
        /// <summary>
        /// These literal extensions include the leading dot and are lower case, so
        /// Path.GetExtension output such as ".PNG" matches them only after lowercasing.
        /// </summary>
        public const string PngExtension = ".png";
        public const string JpgExtension = ".jpg";
        public const string JpegExtension = ".jpeg";
        public const string SvgExtension = ".svg";
        /// <summary>
        /// Standard MIME types for the extensions above: .png maps to image/png, both .jpg and
        /// .jpeg map to image/jpeg, and .svg maps to image/svg+xml.
        /// </summary>
        public const string MimetypeImagePng = "image/png";
        public const string MimetypeImageJpeg = "image/jpeg";
        public const string MimetypeImageSvgXml = "image/svg+xml";
        public const string ImportImageEvent = PredictionConstants.IMPORTIMAGEVENUE;
        public const string GetProjectDetailsEvent = PredictionConstants.PROJECTDETAILSEVENTTYPE;
        public const string GetSplSettingsEvent = PredictionConstants.SPLSETTINGSEVENTTYPE;
        public const string GetSettingsEvent = PredictionConstants.SETTINGSDETAILSEVENTTYPE;
        public const string ShowLoaderState = PredictionConstants.SHOWLOADER;
        public const string ShowImportOptionsEvent = PredictionConstants.SHOWIMPORTOPTIONSEVENTTYPE;
        public const string ShowImportOptionsDragDropEvent = PredictionConstants.SHOWIMPORTOPTIONSDRAGDROPEVENTTYPE;
    }
}
