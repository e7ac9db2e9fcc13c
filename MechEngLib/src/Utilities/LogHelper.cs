/*
 * Writes a string and a newline to a file in the user's Documents folder, replacing any existing
 * file of that name.
 */
using System;
using System.IO;

namespace Utilities
{
    public static class LogHelper
    {
        private static string DOC_PATH = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        public static void logDataToPhysicalFile(string data, string fileName = "outData.json")          
        {
            using StreamWriter outputFile = new StreamWriter(Path.Combine(DOC_PATH, fileName));
            outputFile.WriteLine(data);
        }
    }
}
