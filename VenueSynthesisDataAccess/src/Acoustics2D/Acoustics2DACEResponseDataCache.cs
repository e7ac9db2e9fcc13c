using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisDataAccess.Acoustics2D
{
    /// <summary>
    /// Holds the latest 2D plane, SPL and probe responses together; only the plane response is
    /// required at construction, the others stay null until assigned.
    /// </summary>
    public class Acoustics2DACEResponseDataCache
    {
        public Acoustics2DACEResponseDataCache(Acoustic2DPlanesToFE acoustics2DAceResponse)
        {
            Acoustics2DAceResponse = acoustics2DAceResponse;
        }

        public Acoustic2DPlanesToFE Acoustics2DAceResponse { get; set; }

        public SplOdResponseToFE SplOdAceRangeResponse { get; set; }

        public SplOdResponseToFE SplOdAceIndFrequenciesResponse { get; set; }

        public ProbesACEResponse ProbesACEResponse { get; set; }
    }
}
