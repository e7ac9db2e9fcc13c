/*
 * Serves coverage settings and default off-axis angles for loudspeaker arrays and cabinets. The
 * impact-points option is read and written straight through the coverage data store. The two angle
 * methods ask the prediction acoustics API for a set of off-axis angles, then pick the horizontal
 * and vertical pair that matches the horn orientation. The array variant first turns a
 * system-group array id into the array id the API expects, while the cabinet variant passes the
 * product id through unchanged.
 */
using PredictionDTO.Ucf;
using PredictionSystems;
using PredictionSystems.Interfaces;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public class CoverageService : ICoverageService
    {
        private readonly ICoverageDataAccess _coverageDataAccess;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;

        public CoverageService(ICoverageDataAccess coverageDataAccess, ILoudspeakersDataAccess loudspeakersDataAccess,
            IPredictionAccousticsAPIs predictionAccousticsAPIs)
        {
            _coverageDataAccess = coverageDataAccess;
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _predictionAcousticsAPIs = predictionAccousticsAPIs;
        }

        public void SetImpactPointsOption(CoverageOption value)
        {
            _coverageDataAccess.SetImpactPointsOption(value);
        }
        public CoverageOption GetImpactPointsOption()
        {
            return _coverageDataAccess.GetImpactPointsOption();
        }

        /// <summary>
        /// Returns the horizontal default off-axis angle and hands back the vertical one through
        /// the out parameter; both start at 0 but one branch below always overwrites them.
        /// </summary>
        public double GetArrayDefaultOffAxisAngle(NewACEArrayDTO aceArrayDto, out double defaultOffAxisVAngle)
        {
            double offAxisAngle = 0;
            defaultOffAxisVAngle = 0;
            // The DTO carries a system-group array id, so it is mapped to the array id before the
            // angle lookup.
            var arrayId = _loudspeakersDataAccess.GetArrayIdUsingSystemGroupArrayId(aceArrayDto.Id);
            var arrayOffAxisAngles = _predictionAcousticsAPIs.GetArrayOffAxisAngles(arrayId);
            // A Rotated horn orientation selects the angle pair stored for the
            // rolled-by-90-degrees case; every other orientation uses the plain pair.
            if (aceArrayDto.AceInput.HornOrientation == CommonSgfEnums.HornOrientation.Rotated)
            {
                offAxisAngle = arrayOffAxisAngles.OffAxisAngleWhenRolledObs90Deg;
                defaultOffAxisVAngle = arrayOffAxisAngles.OffAxisVAngleWhenRolledObs90Deg;
            }
            else
            {
                offAxisAngle = arrayOffAxisAngles.OffAxisAngle;
                defaultOffAxisVAngle = arrayOffAxisAngles.OffAxisVAngle;
            }
            return offAxisAngle;
        }

        /// <summary>
        /// Same selection as the array method, but the lookup key is the product id itself with no
        /// id translation; the pair comes from OffAxisAngle and OffAxisVAngle unless the
        /// orientation is Rotated.
        /// </summary>
        public double GetCabinetDefaultOffAxisAngle(string productId, double rAngle, CommonSgfEnums.HornOrientation hornOrientation, out double defaultOffAxisVAngle)
        {
            double offAxisAngle = 0;
            defaultOffAxisVAngle = 0;
            var arrayOffAxisAngles = _predictionAcousticsAPIs.GetArrayOffAxisAngles(productId);
            if (hornOrientation == CommonSgfEnums.HornOrientation.Rotated)
            {
                offAxisAngle = arrayOffAxisAngles.OffAxisAngleWhenRolledObs90Deg;
                defaultOffAxisVAngle = arrayOffAxisAngles.OffAxisVAngleWhenRolledObs90Deg;
            }
            else
            {
                offAxisAngle = arrayOffAxisAngles.OffAxisAngle;
                defaultOffAxisVAngle = arrayOffAxisAngles.OffAxisVAngle;
            }
            return offAxisAngle;
        }
    }
}
