namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling SPLvs Distance
    /// </summary>
    public interface ISplvsDistanceHandler
    {
        /// <summary>
        /// The isPanelSetting flag defaults to false, as in the probes and direct SPL triggers.
        /// </summary>
        void TriggerSplvsDistance(string systemGroupArrayId, SPLEventArgs splEventArgs, Spl2dPostprocessing spl2DPostprocessing, bool isPanelSetting = false);
        void GetSplvsDistanceSettingsRequest();
        void SetSplvsDistanceSettingsByFrequencyTypeRequest(string content);
    }
}
