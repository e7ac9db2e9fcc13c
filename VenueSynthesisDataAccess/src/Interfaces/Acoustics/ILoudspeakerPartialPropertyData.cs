/*
 * Declares read-side queries over loudspeaker data keyed by string ids. Per-unit values take both
 * a unique mechanical id and a unit id, and per-array values take one loudspeaker id. System-group
 * lookups accept either a group id or a loudspeaker id, and the headroom members work from a
 * nullable double, a string form of it, and a MELDAVEL flag.
 */
using System.Collections.Generic;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface ILoudspeakerPartialPropertyData
    {
        double GetGainForUnit(string uniqueMechanicalId, string unitId);
        double GetDelayForUnit(string uniqueMechanicalId, string unitId);
        string GetOrientationLabelForUnit(string uniqueMechanicalId, string unitId);
        double GetGainForArray(string loudspeakerID);
        double GetDelayForArray(string loudspeakerID);
        /// <summary>
        /// Returns nothing, so any result has to come through the arguments passed in, such as the
        /// properties dictionary, or through state held by the implementer.
        /// </summary>
        void GetAnglesForArray(List<AcousticUnitModel> allUnits, string loudspeakerID, string uniqueMechanicalId, Dictionary<string, object> properties);
        double GetVAngle(string loudspeakerId);
        double GetRAngle(string loudspeakerId);
        double GetHAngle(string loudspeakerId);
        List<MeldavelPropertiesModel> GetMELDAVELCabinetsData(string systemGroupId);
        SystemGroupDTO GetSystemGroup(string systemGroupId);
        SystemGroupDTO GetSystemGroupUsingLoudspeakerId(string loudspeakerId);
        /// <summary>
        /// The value is nullable, and isMeldavel is passed because headroom handling differs for MELDAVEL
        /// cabinets.
        /// </summary>
        string GetTooltipHeadroomValue(double? value, bool isMeldavel);
        /// <summary>
        /// Takes the headroom as a string, unlike GetTooltipHeadroomValue, which takes the nullable
        /// double.
        /// </summary>
        string GetCabinetHeadroomIconColor(string headroomValue);
        bool IsHeadroomApplicable(bool isMeldavel);
    }
}
