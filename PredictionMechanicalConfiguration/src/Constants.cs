namespace PredictionMechanicalConfiguration
{
    /// <summary>
    /// Property keys of the stored array frame options and mechanical unit configs.
    /// </summary>
    public static class Constants
    {
        public const string ExtensionBarPosition = "ExtensionBarPosition";
        public const string PickPoint = "PickPoint";
    }
}
