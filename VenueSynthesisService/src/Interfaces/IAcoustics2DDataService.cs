using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IAcoustics2DDataService, to handle all data members related to 2D Acoustics
    /// </summary>
    public interface IAcoustics2DDataService
    {
        /// <summary>
        /// Clears all the 2D data for the given array id
        /// </summary>
        void ClearAll2DData(List<string> arrayIds);

        /// <summary>
        /// Get 2D View Planes response which includes BP, AoP, ML and Probes from 2D Planes collection.
        /// </summary>
        bool TryGet2DPlanesAndRaysData(string arrayId, out Acoustic2DPlanesToFE acoustic2DPlanesToFE);

        /// <summary>
        /// Get current arrayIds and frequency range SPLOD planes response from SPLOD Range collection
        /// </summary>
        bool TryGetSPLODFreqRangeData(string arrayId, out SplOdResponseToFE splOdAceResponseRange);

        /// <summary>
        /// Get individual arrayIds and frequency range SPLOD planes response from SPLOD IndFrequencies collection
        /// </summary>
        bool TryGetSPLODIndFrequencies(string arrayId, out SplOdResponseToFE splOdAceResponseIndFrequencies);

        /// <summary>
        /// Get Probes response from the 2D probes collection.
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="probeIds"></param>
        /// <param name="probesACEResponse"></param>
        /// <returns></returns>
        bool TryGetProbesData(string arrayId, IEnumerable<string> probeIds, out ProbesACEResponse probesACEResponse);

        /// <summary>
        /// Updates the 2D planes and rays data.
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="acoustic2DPlanesToFE"></param>
        /// <returns></returns>
        bool AddUpdate2DPlanesAndRaysData(string arrayId, Acoustic2DPlanesToFE acoustic2DPlanesToFE);

        /// <summary>
        /// Adds or updates the SPLOD freq range data.
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="splOdAceResponseRange"></param>
        /// <returns></returns>
        bool AddUpdateSPLODFreqRangeData(string arrayId, SplOdResponseToFE splOdAceResponseRange);

        /// <summary>
        /// Adds or updates the SPLOD independent frequencies data.
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="splOdAceResponseIndFrequencies"></param>
        /// <returns></returns>
        bool AddUpdateSPLODIndFrequencies(string arrayId, SplOdResponseToFE splOdAceResponseIndFrequencies);

        /// <summary>
        /// Adds or updates the probes data.
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="probesACEResponse"></param>
        /// <returns></returns>
        bool AddUpdateProbesData(string arrayId, ProbesACEResponse probesACEResponse);

        /// <summary>
        /// Clear the SPLOD FreqRange collection
        /// </summary>
        void ClearSPLODFreqRangeData(string arrayId);

        /// <summary>
        /// Clear the SPLOD IndFrequencies collection
        /// </summary>
        void ClearSPLODIndFrequencies(string arrayId);
    }
}
