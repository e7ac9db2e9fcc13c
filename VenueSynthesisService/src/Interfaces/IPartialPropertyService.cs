using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for system group array input service
    /// </summary>
    public interface IPartialPropertyService
    {
        /// <summary>
        /// Unit values are looked up by mechanical id plus unit id, and array values by array id.
        /// </summary>
        double GetGainForUnit(string uniqueMechanicalId, string unitId);

        double GetDelayForUnit(string uniqueMechanicalId, string unitId);

        string GetOrientationForUnit(string uniqueMechanicalId, string unitId);

        double GetGainForArray(string systemGroupArrayId);

        double GetDelayForArray(string systemGroupArrayId);
        /// <summary>
        /// The MELDAVEL flag changes how headroom limits are worked out for the cabinet section.
        /// </summary>
        List<LimitIndicationPropertyDTO> GetLimitIndicationForCabinetSection(List<AcousticUnitModel> acousticUnits, Dictionary<string, HeadroomModel> headroomData, bool isMeldavel);
        /// <summary>
        /// Adds the angles into the given properties dictionary instead of returning them.
        /// </summary>
        public void GetAnglesForArray(string systemGroupArrayId, string uniqueMechanicalId, Dictionary<string, object> properties);
        double GetVAngleForArray(string systemGroupArrayId);
        double GetRAngleForArray(string systemGroupArrayId);
        double GetHAngleForArray(string systemGroupArrayId);

        /// <summary>
        /// Headroom may not apply, as IsHeadroomApplicable decides from the MELDAVEL flag.
        /// </summary>
        LimitIndicationTooltip GetHeadroomTooltip(HeadroomModel headroomModel, bool isMeldavel, bool isHeadroomApplicable);
        string GetCabinetHeadroomIconColor(string headroomValue);

        double GetZBottomForGroup(string systemGroupId);
        bool IsHeadroomApplicable(bool isMeldavel);
    }
}
