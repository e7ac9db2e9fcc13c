/*
 * Reads and writes the coverage option on the shared acoustics-and-mechanics data object passed to
 * the constructor. Both methods act directly on its CoverageOption, with no copy or validation, so
 * other holders of that object see the change.
 */
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisData;

namespace VenueSynthesisDataAccess.Acoustics
{
    public class CoverageDataAccess : ICoverageDataAccess
    {
        private readonly IAcousticsAndMechanicsData _acousticsAndMechanicsData = null;

        public CoverageDataAccess(IAcousticsAndMechanicsData acousticsAndMechanicsData)
        {
            _acousticsAndMechanicsData = acousticsAndMechanicsData;
        }

        public void SetImpactPointsOption(CoverageOption value)
        {
            _acousticsAndMechanicsData.CoverageOption = value;
        }

        public CoverageOption GetImpactPointsOption()
        {
            return _acousticsAndMechanicsData.CoverageOption;
        }
    }
}
