using Utilities;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    /// <summary>
    /// Access to Coverage options.
    /// </summary>
    public interface ICoverageDataAccess
    {
        /// <summary>
        /// Set Impact points option in Coverage Indicator.
        /// </summary>
        /// <param name="value"></param>
        void SetImpactPointsOption(CoverageOption value);

        /// <summary>
        /// Get Impact points option in Coverage Indicator.
        /// </summary>
        /// <returns>Impact points option</returns>
        CoverageOption GetImpactPointsOption();
    }
}
