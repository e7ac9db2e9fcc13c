/*
 * Plain mutable settings holder whose defaults turn encryption on, leave queueing, chunked image
 * sending and timers off, and cap thumbnails at 720.
 */
namespace PredictionAPI;

public class AppSupportSettings
{
    public bool IsEncrypted { get; set; } = true;
    public bool CaptureTestData { get; set; }
    public string EmailID { get; set; }
    public bool UseQueueing { get; set; } = false;
    public int ProjectThumbnailMaxDimension { get; set; } = 720;
    public bool SendProjectImageDataInChunks { get; set; } = false;
    public bool RunTimers { get; set; } = false;
    public int ChunkSize { get; set; } 
}
