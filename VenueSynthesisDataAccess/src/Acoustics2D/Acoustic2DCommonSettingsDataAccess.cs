using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using VenueSynthesisData;

namespace VenueSynthesisDataAccess.Acoustics2D
{
    /// <summary>
    /// Thin accessor over the shared 2D acoustics data; it keeps no state of its own, so every
    /// instance built on the same data sees the same rays-shadowing flag.
    /// </summary>
    public class Acoustic2DCommonSettingsDataAccess: IAcoustics2DCommonSettingsDataAccess
    {
        #region private fields

        private readonly IAcoustic2dData _acoustic2DData;

        #endregion

        #region constructor

        public Acoustic2DCommonSettingsDataAccess(IAcoustic2dData acoustic2DData)
        {
            _acoustic2DData = acoustic2DData;
        }

        #endregion

        public void SetRaysShadowing(bool value)
        {
            _acoustic2DData.RaysShadowing = value;
        }

        public bool GetRaysShadowing()
        {
            return _acoustic2DData.RaysShadowing;
        }
    }
}
