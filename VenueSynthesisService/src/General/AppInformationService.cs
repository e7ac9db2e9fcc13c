/*
 * Reports the installed application's version string. It finds the install folder through
 * FilePathHelper, then reads the version either from the Windows executable's file version or from
 * the macOS bundle's Info.plist. If no install folder is found it returns the fixed default.
 * Otherwise it returns whatever the platform branch produced, or an empty string when neither
 * branch ran or the plist lacks the key.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Diagnostics;
using Utilities;
using PredictionAPIHandler.Interfaces;

namespace VenueSynthesisService.General
{
    public class AppInformationService : IAppInformationService
    {

        /// <summary>
        /// Returned only when the install folder lookup gives null or empty.
        /// </summary>
        private readonly string DefaultVerison = "0.0.0.0";

        public string GetVersion()
        {
            string version = string.Empty;
            var appFolderPath = FilePathHelper.GetInstallationPathFromRegistry();
            if (string.IsNullOrEmpty(appFolderPath))
            {
                return DefaultVerison;
            }

            var appFilePath = string.Empty;

            if (OperatingSystem.IsWindows())
            {
                
                appFilePath = Path.Combine(appFolderPath, "Venue Synthesis\\Venue Synthesis.exe");
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(appFilePath);
                version = fileVersion.FileVersion;
                version = version.Substring(0, version.LastIndexOf('.'));
            }

            // This check is separate from the Windows one, so its result is used only when the
            // Unix platform is reported.
            if (System.Environment.OSVersion.Platform == PlatformID.Unix)
            {
                appFilePath = Path.Combine(appFolderPath, "Venue Synthesis.app");

                XDocument document = XDocument.Load(appFilePath + "/Contents/Info.plist");
                XElement pList = document.Element("plist");
                XElement dictionaryElement = pList.Element("dict");
                var childNodes = dictionaryElement.Elements();

                // Children of the plist dict alternate between key and value elements. The loop
                // therefore steps by two over the keys and reads the element right after the
                // matching key.
                for (var i = 0; i < childNodes.Count(); i += 2)
                {
                    if (childNodes.ElementAt(i).Value == "CFBundleShortVersionString")
                    {
                        version = childNodes.ElementAt(i + 1).Value;
                        break;
                    }
                }
            }

            return version;
        }
    }
}
