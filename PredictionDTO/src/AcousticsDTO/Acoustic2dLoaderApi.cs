/*
 * Carries two flags: whether to show a loader and whether to call the API.
 */
namespace PredictionDTO.AcousticsDTO
{
    public class Acoustic2dLoaderApi
    {
        public bool ShowLoader { get; set; }
        public bool CallApi { get; set; }
    }
}
