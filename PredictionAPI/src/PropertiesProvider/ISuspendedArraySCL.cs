/*
 * Declares the suspended array operations: a top box test on one acoustic unit, and two steps that
 * take the unit list, an index and the cabinet Property.
 */
using PredictionDTO.Mechanics;
using PredictionSystems;
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface ISuspendedArraySCL
    {
        /// <summary>
        /// Returns a yes or no answer for one unit, judged against the full unit lists passed
        /// alongside it.
        /// </summary>
        bool IsTopBox(AcousticUnitModel mechanicalUnitModel, List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits);
        void GetCabinetAnglesForSuspendedArray(List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits, string systemGroupArrayId, Property arrayCabinetProperty);
        void GetSpeakerTypesForSuspendedArray(string uniqueMechanicalId, string systemGroupArrayId, List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits, string firstPrimaryMechanicalUnitId, string lastPrimaryMechanicalUnitId, IEnumerable<IGrouping<int, AcousticUnitModel>> subwooferGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> primarySpeakerGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> secondarySpeakerGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> secondarySpeakerGroups1, Property arrayCabinetProperty, string arrayId, bool isCasterAdded);
    }
}
