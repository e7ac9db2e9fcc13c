/*
 * Finds the folder that holds the prediction JSON files. GetPathFromRegistry reads the
 * installation location, from the Windows registry or from a fixed applications folder on
 * platforms reporting Unix, and appends a platform-specific Backend subfolder. When no location is
 * found, it falls back to a Backend folder under the current directory. The two public getters
 * then add PredictionJson to that folder.
 */
using System;
using System.IO;

namespace PredictionSystems
{
    public static class PredictionSystemsFilePathHelper
    {
        //Root folder where user need to place Prediction Systems files
        private const string DefaultPredictionSystemsFilePath = @"..//Assets//PredictionJson";

        //Root folder where user need to place Prediction Systems encrypted files
        private const string PredictionSystemsEncryptedFilePath = @"..//Assets//PredictionJson_Encrypted";

        public static string GetInstallationPathFromRegistry()
        {
            string installationPath = string.Empty;

            // Any exception, for example denied registry access, is swallowed and leaves the path
            // empty, which sends GetPathFromRegistry to its current-directory fallback.
            try
            {
#pragma warning disable CA1416 // Validate platform compatibility
                // Registry access exists only on Windows, hence the platform check and the
                // suppressed CA1416 analyzer warning.
                if (OperatingSystem.IsWindows())
                {
                    using (Microsoft.Win32.RegistryKey? key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Talvitra\Venue Synthesis"))
                    {
                        bool key1 = key is not null;
                        if (key1)
                        {
                            var value = key?.GetValue("Location");
                            if (value != null)
                            {
                                // A value that is not a string becomes null here, which
                                // GetPathFromRegistry treats like a missing location.
                                installationPath = value as string;
                            }
                        }
                    }
                }
                else if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // Platforms reporting Unix get this fixed folder without any lookup.
                    installationPath = @"/Applications/";
                }
#pragma warning restore CA1416
            }
            catch (Exception)
            {
            }

            return installationPath;
        }

        public static string GetPredictionSystemsFilePath()
        {
            string predictionSystemFilepath = string.Empty;

            // GetProductLibraryFilePath below builds exactly the same path.
            predictionSystemFilepath = Path.Combine(GetPathFromRegistry(), "PredictionJson");

            return predictionSystemFilepath;
        }

        public static string GetProductLibraryFilePath()
        {
            string predictionSystemFilepath = string.Empty;
            predictionSystemFilepath = Path.Combine(GetPathFromRegistry(), "PredictionJson");

            return predictionSystemFilepath;
        }

        private static string GetPathFromRegistry()
        {
            string path = string.Empty;
            string regPath = GetInstallationPathFromRegistry();

            // A null or empty location falls back to Backend under the working directory, so the
            // result depends on where the process was started.
            if (string.IsNullOrEmpty(regPath))
            {
                path = Path.Combine(Directory.GetCurrentDirectory(), @"Backend");
            }

            else if (OperatingSystem.IsWindows())
            {
                path = Path.Combine(regPath, @"Venue Synthesis/Backend");
            }

            else if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                path = Path.Combine(regPath, @"Venue Synthesis.app/Contents/Resources/Backend");
            }

            // If a location was found but the platform is neither Windows nor Unix, path stays
            // empty and the getters return a bare relative PredictionJson.
            return path;
        }
    }
}
