/*
 * Holds one static version string, null until some code assigns it.
 */
namespace PredictionDTO
{
    public class VersionInformation
    {
        public static string Version1 { get; set; }
    }
}
