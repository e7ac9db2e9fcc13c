/*
 * Gives access to the delay-spread SPL settings on the shared acoustics-and-mechanics data object
 * passed to the constructor. The getter returns the result of Clone rather than the stored
 * instance. The setter stores the caller's object itself, and the reset rewrites fields of the
 * stored instance in place.
 */
using PredictionDTO.AcousticsDTO;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisData;

namespace VenueSynthesisDataAccess.Acoustics
{
    public class DelaySpreadDataAccess : IDelaySpreadDataAccess
    {
        private readonly IAcousticsAndMechanicsData _acousticsAndMechanicsData = null;

        public DelaySpreadDataAccess(IAcousticsAndMechanicsData acousticsAndMechanicsData)
        {
            _acousticsAndMechanicsData = acousticsAndMechanicsData;
        }

        /// <summary>
        /// Changes to the returned object become stored only by passing an object back to
        /// SetDelaySpreadSettings.
        /// </summary>
        public SPLSettingsDTO GetDelaySpreadSettings() 
            => (SPLSettingsDTO)_acousticsAndMechanicsData.DelaySpreadSPLSettingsData.Clone();

        public void SetDelaySpreadSettings(SPLSettingsDTO directSPLSettingsDTO) 
            => _acousticsAndMechanicsData.DelaySpreadSPLSettingsData = directSPLSettingsDTO;

        public bool GetAutoCalculateForDelaySpread() 
            => _acousticsAndMechanicsData.DelaySpreadSPLSettingsData.AutoCalculate;

        /// <summary>
        /// Fields are written on the current stored instance, so an object earlier passed to the
        /// setter receives these values. Fields not listed here, such as Gain, keep their values.
        /// </summary>
        public void ResetDelaySpreadSplSettings()
        {
            _acousticsAndMechanicsData.DelaySpreadSPLSettingsData.SignalType = (int)Infrastructure.DirectSplSignalType.PinkNoise;
            _acousticsAndMechanicsData.DelaySpreadSPLSettingsData.CenterFrequency = 6300;
            _acousticsAndMechanicsData.DelaySpreadSPLSettingsData.AutoCalculate = false;
            _acousticsAndMechanicsData.DelaySpreadSPLSettingsData.WeightedType = (int)Weighted.AWeighted; //AWeighted
        }
    }
}
