using System;

namespace PredictionPDFExport
{
    internal static class PdfUtility
    {
        private static string _projectName = string.Empty;
        private static string _date = string.Empty;

        public static void SetProjectInfo(string projectName, string date)
        {
            _projectName = projectName ?? string.Empty;
            _date = date ?? string.Empty;
        }

        public static string GetFooterLeft()
        {
            // Joins whichever values are non-empty; for example, a date with no project name gives
            // only "Date: ...".
            if (!string.IsNullOrEmpty(_projectName) && !string.IsNullOrEmpty(_date))
            {
                return $"Project Name: {_projectName}   |   Date: {_date}";
            }
            else if (!string.IsNullOrEmpty(_projectName))
            {
                return $"Project Name: {_projectName}";
            }
            else if (!string.IsNullOrEmpty(_date))
            {
                return $"Date: {_date}";
            }
            return string.Empty;
        }

        public static string GetCopyright()
        {
            int year = DateTime.Now.Year;
            // For current year Y, the range printed runs from Y-10 to Y.
            string text = $"Copyright © {year-10} - {year} DRADETIA Professional by TALVITRA";
            return text;
        }
    }
}
