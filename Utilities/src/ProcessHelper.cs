/*
 * Opens files and URLs with the system's handlers. On platforms reported as Unix, both go through
 * shell execution. On Windows, a file is handed to the browser registered for http in the
 * registry, and any failure on that path falls back to shell-executing the file itself. Other
 * platforms do nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace Utilities
{
    public static class ProcessHelper
    {
        public static void OpenFileWitDefaultViewer(string filePath)
        {
            // .NET reports macOS as PlatformID.Unix, and Linux takes this branch too.
            if (Environment.OSVersion.Platform == PlatformID.Unix) //for MAC 
            {
                StartProcess(filePath);
                return;
            }

            // If the OS is Windows 
            if (OperatingSystem.IsWindows())
            {
                // A missing registry key throws NullReferenceException, and an empty path from the
                // regex makes Process.Start throw. Both end in the catch, so the file opens with
                // its own associated program.
                try
                {
                    var info = new FileInfo(filePath);
                    var path = GetPathToDefaultBrowser();
                    var fileName = info.FullName;
                    var argument = $"\"{fileName}\"";
                    Process.Start(path, argument);
                }
                catch (Exception)
                {
                    StartProcess(filePath);
                }
            }
        }

        private static void StartProcess(string filePath)
        {
            var startInfo = new ProcessStartInfo { FileName = filePath, UseShellExecute = true };
            Process.Start(startInfo);
        }

        /// <summary>
        /// Reads the ProgId of the current user's http handler, then the default value of that
        /// ProgId's shell\open\command key under HKEY_CLASSES_ROOT.
        /// </summary>
        private static string GetPathToDefaultBrowser()
        {
            string ret;
            using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice", false))
            {
                //get browser name
                var browserName = userChoiceKey.GetValue("ProgId").ToString();

                //get browser path
                using RegistryKey browserKey = Registry.ClassesRoot.OpenSubKey(browserName + @"\shell\open\command", false);
                var path = (string)browserKey.GetValue("");
                //trim off quotes
                var removeCharacters = new Regex("(?<=\").*?(?=\")");
                var match = removeCharacters.Match(path);
                ret = match.Success ? match.Value : "";
            }

            return ret;
        }

        public static void OpenUrlWithDefaultBrowser(string url)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) // For mac
            {
                Process.Start(new ProcessStartInfo("open", url) { UseShellExecute = true });

            }
            else if (OperatingSystem.IsWindows())
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });

            }
        }
    }
}
