namespace PredictionAPI
{
    /// <summary>
    /// Names in the asset property templates (Metadata/Asset Properties/Mechanics.json).
    /// </summary>
    public static class Constants
    {
        public const string SUBSECTION1 = "subsection1";
        public const string TOOLTIP_INFO_ICON_FOR_ARRAY_ANGLE_INFO_BUTTON = "toolTipInfoIconforArrayAngleInfoButton";
    }
}
