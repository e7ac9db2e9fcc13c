using PredictionDTO.Ucf;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for NewArrayLoaderCommonService
    /// Contains the methods that are common to both calulcation process and the new service.
    /// </summary>
    public interface INewArrayLoaderCommonService
    {
        /// <summary>
        /// Extracts basic input parameters from the string file
        /// Extracts filter data for calculation for all speaker types
        /// Sets the filter data into preset dto (call from venuesynthesis dataaccess)
        /// </summary>
        /// <param name="arrayIds"></param>
        /// <returns></returns>
        public NewAceArraysDto GetInputForLoadArray(IEnumerable<string> arrayIds);
    }
}
