namespace PredictionPDFExport.Properties
{
    /// <summary>
    /// The report's resources. The two faces of the report font are DejaVu Sans, read from
    /// Debian's fonts-dejavu-core package; the logo and title images are not shipped, so they are
    /// null and the summary page leaves them out.
    /// </summary>
    internal static class Resources
    {
        private const string FontFolder = "/usr/share/fonts/truetype/dejavu/";

        internal static byte[] TitilliumWeb_Regular => File.ReadAllBytes(FontFolder + "DejaVuSans.ttf");
        internal static byte[] TitilliumWeb_Bold => File.ReadAllBytes(FontFolder + "DejaVuSans-Bold.ttf");
        internal static byte[] JBLlogoPrint => null;
        internal static byte[] Title => null;
    }
}
