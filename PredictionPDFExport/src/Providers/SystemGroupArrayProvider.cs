/*
 * Exposes the current system group and its arrays for the PDF by passing calls through to the
 * rigging data. The data access and the manager go to the base class.
 */
using PredictionDTO.ArrayTemplate;
using PredictionPDFExport.Interfaces;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace PredictionPDFExport.Providers
{
    internal class SystemGroupArrayProvider : AbstractProvider, ISystemGroupArrayProvider
    {
        /// <summary>
        /// Set once in the constructor and read by both getters.
        /// </summary>
        private IRiggingPDFData _riggingPdfData;
        public SystemGroupArrayProvider(IRiggingPDFData riggingPdfData, IPDFGeneratorDataAccess pdfGeneratorDataAccess, Infrastructure.ISolrozoManager solrozoManager)
        :base(pdfGeneratorDataAccess, solrozoManager) 
        {
            _riggingPdfData = riggingPdfData;
        }

        //Will return all system group arrays in the current project.
        public List<LoudSpeakerDTO> GetSystemGroupArrays()
        {
            return _riggingPdfData.GetSystemGroupArrays();
        }

        //Will return the current system group.
        public SystemGroupDTO GetSystemGroup()
        {
            return _riggingPdfData.GetSystemGroup();
        }

    }
}
