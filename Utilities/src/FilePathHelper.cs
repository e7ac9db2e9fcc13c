/*
 * Builds installation, data and temp paths for Windows and for platforms that .NET reports as
 * Unix, such as macOS. Most install-relative paths go through GetPathFromRegistry. It takes the
 * root from GetInstallationPathFromRegistry, appends a platform-specific Backend subfolder, and
 * falls back to a Backend folder under the current directory when no root is found. Per-machine
 * data lives under the common application data folder on Windows and under the user's Library
 * folder elsewhere. GetFileContent reads files as plain text or hands them to Hasher for
 * decryption.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Utilities;

namespace Utilities
{
	public static class FilePathHelper
	{
		#region File Path

		private const string DefaultTemplateFilePath = "..//ArrayTemplates";
        private const string DefaultArrayVisualizationFilePath = "..//ArrayTemplates//ArrayVisualization";

		/// <summary>
		/// This path is relative to the process's current directory, not to the install root.
		/// GetHelpFilePath and GetPMDTFilePath build the install-based equivalents.
		/// </summary>
		public const string DefaultHelpFilePath = "..//Assets//Help";
        
		private const string DefaultMaterialsFilePath = "..//PredictionAPIHandler//Files//Materials.json";

		public const string DefaultPMDTFilePath = "..//Assets//PredictionJson";

        public const string PmdtEncryptedFilePath = "..//Assets//PredictionJson_Encrypted";

        private const string InstallationAssetsPropertiesPath = "Metadata/Asset Properties";
        private const string InstallationMaterialsFilePath = "Files/Materials.json";

        #endregion

        /// <summary>
        /// Gets path for core product installation folder
        /// </summary>
        public static string GetInstallationPathFromRegistry()
        {
            string path = string.Empty;
            // Any exception, such as denied registry access, is swallowed. The caller then gets
            // the path gathered so far, which is normally empty and leads to the current-directory
            // fallback.
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Talvitra\Venue Synthesis"))
                    {
                        if (key != null)
                        {
                            // A missing key or "Location" value leaves the path empty. A
                            // non-string value becomes null through the as-cast.
                            object retVal = key.GetValue("Location");
                            if (retVal != null)
                            {
                                path = retVal as string;
                            }
                        }
                    }
                }
                // This is a separate if, not an else-if. On Unix the root is fixed to
                // /Applications/ whatever the registry branch did.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    path = @"/Applications/";
                }
            }
            catch (Exception)
            {
            }

            return path;
        }

        public static string GetFilePath()
        {
            string path = string.Empty;

            path = GetPathFromRegistry();

            return path;
        }

        private static string GetPathFromRegistry()
        {
            string path = string.Empty;
            string installationDir = GetInstallationPathFromRegistry();
            // A null or empty root falls back to the current directory. A platform that is neither
            // Windows nor Unix but has a root yields an empty string.
            if (string.IsNullOrEmpty(installationDir))
            {
                path = Path.Combine(Directory.GetCurrentDirectory(), "Backend");
            }
            else if (OperatingSystem.IsWindows())
            {
                // The forward-slash segment gives mixed separators on Windows, which Windows file
                // APIs accept.
                path = Path.Combine(installationDir, "Venue Synthesis/Backend");
            }
            else if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                path = Path.Combine(installationDir, "Venue Synthesis.app/Contents/Resources/Backend");
            }

            return path;
        }

        public static string GetTemplatesFilePath()
        {
            string path = string.Empty;
            path = GetPathFromRegistry();
            return path;
        }

        public static string GetArrayVisualizationFilePath()
        {
            string path = string.Empty;
            path = Path.Combine(GetPathFromRegistry(),"ArrayVisualization");
            return path;
        }

        public static string GetMaterialsFilePath()
        {
            string path = string.Empty;
            // The materials file sits in a "Files" folder beneath the Backend directory.
            path = Path.Combine(GetPathFromRegistry(), InstallationMaterialsFilePath);
            return path;
        }

        public static string GetPropertiesFilePath()
        {
            return Path.Combine(GetPathFromRegistry(), InstallationAssetsPropertiesPath);
        }

        public static string GetHelpFilePath()
        {
            string path = string.Empty;
            path = Path.Combine(GetPathFromRegistry(), "Help");
            return path;
        }

        public static string GetPMDTFilePath()
        {
            return Path.Combine(GetPathFromRegistry(), "PredictionJson");
        }

        public static string GetFileContent(string filePath, bool isFileEncrypted = false)
        {
            string fileContent = string.Empty;
            // A null or empty path returns an empty string without touching the disk. Encrypted
            // files are decrypted with Hasher's default (current) encryption version.
            if (!string.IsNullOrEmpty(filePath))
            {
                if (isFileEncrypted)
                {
                    fileContent = Hasher.GetDecryptedFileContent(filePath);
                }
                else
                {
                    using (StreamReader streamReader = new StreamReader(filePath))
                    {
                        fileContent = streamReader.ReadToEnd();
                    }
                }
            }

            return fileContent;
        }

        public static string GetWebAppPath()
        {
            string webAppPath = string.Empty;

            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
				webAppPath =  Path.Combine(GetInstallationPathFromRegistry(), "Venue Synthesis.app/Contents/Resources/webAppResources");
            }


			if (OperatingSystem.IsWindows())
            {
                // On Windows the web app path comes from the Program Files folder, not from the
                // registry root used on Unix. Other platforms get an empty string.
                var programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                webAppPath = Path.Combine(programFilesFolder, "Talvitra Pro/Venue Synthesis/webapp");
            }
            
            
            return webAppPath;
        }

        public static string GetWindowsDbPath()
        {
            string commonFolderPath = string.Empty;
            // CommonApplicationData is shared by all users. The trailing slash keeps the result a
            // directory path.
            var commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            commonFolderPath = Path.Combine(commonApplicationData, @"Talvitra Pro/Venue Synthesis/");

            return commonFolderPath;
        }

        public static string GetPredictionDataFilePath()
        {
            string predictionDataPath = string.Empty;
            if (OperatingSystem.IsWindows())
            {
                predictionDataPath = Path.Combine(GetWindowsDbPath(), "VenueSynthesisData.json");
            }
            else if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // This is the current user's Library folder, from GetMACUserLibraryFolderPath.
                predictionDataPath = Path.Combine(GetMACUserLibraryFolderPath(), "Talvitra Pro/Venue Synthesis/Settings/VenueSynthesisData.json");
            }
            return predictionDataPath;
        }

        public static string GetExampleProjectsFolderPath()
        {
            string exampleProjectsPath = string.Empty;
            if (OperatingSystem.IsWindows())
            {
                exampleProjectsPath = Path.Combine(GetWindowsDbPath(), "Examples");
            }
            else if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // On Unix the examples path is fixed and does not use the registry-derived root.
                exampleProjectsPath = Path.Combine(@"/Applications/","Venue Synthesis.app/Contents/Examples");
            }
            // Backslashes become forward slashes on every platform, so a Windows result uses only
            // '/'.
            exampleProjectsPath = exampleProjectsPath.Replace(@"\", "/");
            return exampleProjectsPath;
        }
        public static string GetMACUserLibraryFolderPath()
        {
            // UserProfile resolves to the user's home directory, so the result is <home>/Library.
            var userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string libraryPath = Path.Combine(userProfilePath, "Library");
            return libraryPath;
        }

        public static string GetTempPathForDragAndDrop()
        {
            string tempPath = string.Empty;
            if (OperatingSystem.IsWindows())
            {
                tempPath = Path.Combine(GetWindowsDbPath(), "Temp");
            }
            else if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                tempPath = Path.Combine(GetMACUserLibraryFolderPath(), "Temp");
            }
            return tempPath;
        }
    }
}
