namespace VenueSynthesisService.General
{
    /// <summary>
    /// Save progress reported to the front end while a project file is written, in percent.
    /// </summary>
    public enum ProgressValue
    {
        SaveProgress10 = 10,
        SaveProgress20 = 20,
        SaveProgress40 = 40,
        SaveProgress70 = 70
    }

    /// <summary>
    /// Example projects shipped with the app (SolrozoManager lists their files).
    /// </summary>
    public static class FileTypeConstants
    {
        public static class Examples
        {
            /// <summary>
            /// The newest example bundle, which is listed as the most recently opened example.
            /// </summary>
            public const string EXAMPLEPROJECT_BUNDLE4 = "Small Theater A6 System Immersive V1.1";
        }
    }

    public static class Constants
    {
        /// <summary>
        /// Number of example projects shipped with the app.
        /// </summary>
        public const int MAX_EXAMPLE_PROJECTS = 8;
    }
}
