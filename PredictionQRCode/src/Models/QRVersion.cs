/*
 * Immutable major/minor version pair, which the builder formats as major.minor, for example 2.3.
 */
namespace PredictionQRCode.Models
{
    public class QRVersion
    {
        public int MajorVersion { get; private set; }

        public int MinorVersion { get; private set; }

        public QRVersion(int majorVersion, int minorversion)
        {
            MajorVersion = majorVersion;
            MinorVersion = minorversion;
        }
    }
}
