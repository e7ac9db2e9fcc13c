/*
 * Declares the suspended subwoofer array forms of the angle and speaker type steps, each taking
 * the acoustic unit list, an index and the cabinet Property.
 */
using PredictionDTO.Mechanics;
using PredictionSystems;
using PropertiesEngine;

namespace PredictionAPI.PropertiesProvider
{
    public interface ISuspendedSubwooferArraySCL
    {
        void GetCabinetAnglesForSuspendedSubArray(List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits, Property arrayCabinetProperty);
        void GetSpeakerTypesForSuspendedSubArray(string arrayId, string systemGroupArrayId, List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits, string firstPrimaryAcousticUnitId, Property arrayCabinetProperty, IEnumerable<IGrouping<int, AcousticUnitModel>> primarySpeakerGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> casterSubwooferGroups);
    }
}
