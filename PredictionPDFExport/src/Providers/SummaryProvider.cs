/*
 * Supplies project-wide PDF values: the project name and description from the manager, every
 * system group from the rigging data, and the print date.
 */
using PredictionDTO.ArrayTemplate;
using PredictionPDFExport.Interfaces;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace PredictionPDFExport.Providers
{
    /// <summary>
    /// This class will have all the project specific information for the PDF file
    /// </summary>
    internal class SummaryProvider : ISummaryProvider
    {
        private IRiggingPDFData _riggingPdfData;
        private Infrastructure.ISolrozoManager _solrozoManager;

        public SummaryProvider(IRiggingPDFData riggingPdfData, Infrastructure.ISolrozoManager solrozoManager)
        {
            _riggingPdfData = riggingPdfData;
            _solrozoManager = solrozoManager;
        }
        /// <summary>
        /// Passes the rigging data's list straight through without copying it.
        /// </summary>
        public List<SystemGroupDTO> GetAllSystemGroups()
        {
            return _riggingPdfData.GetAllSystemGroups();
        }

        public string GetDate()
        {
            // Local current time as abbreviated month, day and four-digit year; the invariant
            // culture keeps month names in English whatever the user's locale.
            return DateTime.Now.ToString("MMM d, yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetDescription()
        {
            return _solrozoManager.ProjectDescription;
        }

        public string GetProjectName()
        {
            return _solrozoManager.ActiveProjectName;
        }


    }
}
