/*
 * Declares a getter and setter pair for one boolean rays-shadowing setting.
 */
namespace VenueSynthesisDataAccess.Interfaces.Acoustics2D
{
    public interface IAcoustics2DCommonSettingsDataAccess
    {
        void SetRaysShadowing(bool value);

        bool GetRaysShadowing();
    }
}
