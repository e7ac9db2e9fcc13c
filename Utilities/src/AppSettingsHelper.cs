/*
 * Holds process-wide settings as mutable static properties; RunTimers and ChunkSize start at their
 * type defaults, false and 0, until something assigns them.
 */
namespace Utilities
{
    public static class AppSettingsHelper
    {
        public static bool RunTimers { get; set; }
        public static bool CanCaptureTestData { get; set; } = false;
        public static bool UseQueueing { get; set; } = true;
        public static bool IsEncrypted { get; set; } = true;
        public static int ChunkSize { get; set; }

        public static bool SendProjectImageDataInChunks { get; set; } = false;
        public static int ProjectThumbnailMaxDimension { get; set; } = 720;
    }
}
