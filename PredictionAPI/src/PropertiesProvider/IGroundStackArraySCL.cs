/*
 * Declares two ground stack array operations on a list of acoustic units at a given index, each
 * given the array cabinet Property to work with.
 */
using PredictionDTO.Mechanics;
using PredictionSystems;
using PropertiesEngine;
using System.Linq;

namespace PredictionAPI.PropertiesProvider
{
    public interface IGroundStackArraySCL
    {
        void GetCabinetAnglesForGroudStackArray(List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits, string systemGroupArrayId, Property arrayCabinetProperty);
        /// <summary>
        /// cabinetNumberGS is passed by ref, so an implementation can advance the caller's counter
        /// from one call to the next.
        /// </summary>
        void GetSpeakerTypesForGroundStackArray(string uniqueMechanicalId, string systemGroupArrayId, List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits, string firstPrimaryMechanicalUnitId, string lastPrimaryMechanicalUnitId, IEnumerable<IGrouping<int, AcousticUnitModel>> subwooferGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> casterSubwooferGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> primarySpeakerGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> secondarySpeakerGroups, Property arrayCabinetProperty, ref int cabinetNumberGS, string arrayId, string lastAcousticUnitId, bool isCasterAdded);
    }
}
