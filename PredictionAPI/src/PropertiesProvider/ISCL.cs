/*
 * Declares one step that reports the first and last primary acoustic unit ids through out
 * parameters.
 */
using PredictionDTO.Mechanics;
using PredictionSystems;
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface ISCL
    {
        void GetPreRequisitesForSCL(List<AcousticUnitModel> acousticUnits, ArrayAcousticUnit primarySpeaker, ArrayAcousticUnit identicalPrimarySpeaker, out string firstPrimaryAcousticUnitId, out string lastPrimaryAcousticUnitId);
    }
}
