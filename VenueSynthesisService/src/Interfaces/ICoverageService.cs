using PredictionDTO.Ucf;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// ICoverageService
    /// </summary>
    public interface ICoverageService
    {
        /// <summary>
        /// Sets the impact points option.
        /// </summary>
        /// <param name="value">The value.</param>
        void SetImpactPointsOption(CoverageOption value);

        /// <summary>
        /// Gets the impact points option.
        /// </summary>
        /// <returns></returns>
        CoverageOption GetImpactPointsOption();

        /// <summary>
        /// Gets the default off axis angle for array.
        /// </summary>
        /// <param name="aceArrayDto">The ace array dto.</param>
        /// <returns>angle in degrees</returns>
        double GetArrayDefaultOffAxisAngle(NewACEArrayDTO aceArrayDto, out double defaultOffAxisVAngle);

        /// <summary>
        /// Gets the default off axis angle for cabinet.
        /// </summary>
        /// <returns></returns>
        double GetCabinetDefaultOffAxisAngle(string productId, double rAngle, CommonSgfEnums.HornOrientation hornOrientation, out double defaultOffAxisVAngle);
    }
}
