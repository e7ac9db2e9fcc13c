/*
 * Declares what a QR code generator reads for an array. This covers the pickup point, project
 * details, counts, vertical angles, speaker and accessory details, cabinet orientations and point
 * loads. It extends IArraysInfoDataAccess. Initialize receives the mechanical and array ids, while
 * most getters take no id, so which array they describe is not chosen per call.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.QRCode;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface IQRCodeGeneratorDataAccess : IArraysInfoDataAccess
    {
        /// <summary>
        /// Initializes QR Code view model attributes.
        /// </summary>
        /// <param name="systemGroupArrayId">The generated loud-speaker identifier.</param>
        /// <param name="isSaveProject">whether calling this method from save proj command.</param>
        bool Initialize(string uniqueMechanicalId, string systemGroupArrayId, bool isSaveProject);

        string GetPickupPoint();

        string GetProjectLocation();

        double GetTopBoxVAngle();

        int GetArrayCount();

        int GetSpeakerCount();

        int GetAccessoryCount();

        List<LoudSpeakerDTO> GetArrayDetails();

        double GetVAngle();

        SystemGroupDTO GetSystemGroupDetails();

        /// <summary>
        /// Speakers are returned, and accessories come back through the out parameter, so one call
        /// yields both lists.
        /// </summary>
        List<QRCodeSpeakerDTO> GetSpeakerAndAccessoryDetails(out List<QRCodeAccessoryDTO> accessories);

        /// <summary>
        /// Unlike most getters here, this takes a mechanical id.
        /// </summary>
        string GetPositionType(string uniqueMechanicalId);

        List<CabinetOrientationMELDAVELModel> GetCabinetsOrientationForMELDAVEL(string uniqueMechanicalId);

        bool IsSuspendedSystem();

        bool IsPinPositionAvailable();

        int GetGroupId();

        string GetSystemId();

        string GetMeldavelArrayLength();

        /// <summary>
        /// Front and rear point loads are nullable floats, so callers must handle null.
        /// </summary>
        float? GetArrayFrontPointLoadNullable();

        float? GetArrayRearPointLoadNullable();

        /// <summary>
        /// Takes a nullable orientation and returns a plain int.
        /// </summary>
        int ConvertToArrayLinkOrientation(int? orientation);

        double GetBottomBoxVAngle();

        public int GetHornOrientation();

        string GetSystemGroupColor();

        string GetAuthor();

        string GetCreatedDate();

        string GetDescription();

        bool IsLayoutAuto();
    }
}
