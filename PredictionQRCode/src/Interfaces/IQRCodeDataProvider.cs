using PredictionDTO.ArrayTemplate;
using PredictionDTO.QRCode;
using PredictionQRCode.Models;

namespace PredictionQRCode.Interfaces
{
    /// <summary>
    /// Source of every QR field value. It is disposable, so whoever creates it through
    /// IQRCodeServiceProvider owns its disposal.
    /// </summary>
    public interface IQRCodeDataProvider: IDisposable
    {
        /// <summary>
        /// Get QR Version of the project
        /// </summary>
        /// <returns>QRVersion containing major/minor version of the project</returns>
        QRVersion GetVersion();

        /// <summary>
        /// Get the name of the project
        /// </summary>
        /// <returns>Project name</returns>
        string GetProjectName();

        /// <summary>
        /// Get Array/Project location
        /// </summary>
        /// <returns>Project location</returns>
        string GetProjectLocation();

        /// <summary>
        /// Get the VARL/Hornet Array
        /// </summary>
        /// <returns>Enumerated Array type</returns>
        int GetArrayType();

        /// <summary>
        /// Get the position (X=0,Y=0) of attachment point at the front
        /// </summary>
        /// <returns>(X=0,Y=0) of the front attachment point</returns>
        string GetFrontAttachmentPoint();

        /// <summary>
        /// Get the position of attachment point at the rear
        /// </summary>
        /// <returns>(X=0,Y=0) of the rear attachment point</returns>
        string GetRearAttachmentPoint();

        /// <summary>
        /// Get the position of pickup point
        /// </summary>
        /// <returns>Position of pickup point</returns>
        string GetPickupPoint();
        /// <summary>
        /// Get the location of extebsion bar on the frame
        /// </summary>
        int GetExtBarOrientation();

        /// <summary>
        /// Get the frame orientation enumerated value
        /// </summary>
        /// <returns>Enumerated value of the frame orientation</returns>
        int GetFrameOrientation();

        /// <summary>
        /// Get suspension mode of the array: Mechanically coupled?
        /// </summary>
        /// <returns>Mechanically coupled system?</returns>
        string GetSuspensionMode();

        /// <summary>
        /// Get the type of attachment/pickup point
        /// </summary>
        /// <returns>Type of attachment/pickup point</returns>
        int GetSuspensionPointType();

        /// <summary>
        /// Get the top frame type of the selected array type
        /// </summary>
        /// <returns>Top frame of the selected array type</returns>
        int GetTopFrameType();

        /// <summary>
        /// Get the bottom frame type of the selected array type
        /// </summary>
        /// <returns>Bottom frame of the selected array type</returns>
        int GetBottomFrameType();

        /// <summary>
        /// Get the list of pin positions for manual array layout on bottom frame
        /// </summary>
        /// <returns>List of position IDs sorted in ascending order</returns>
        List<string> GetPinPositions();

        /// <summary>
        /// Integer box type ids for the array's speakers.
        /// </summary>
        List<int> GetBoxTypes();

        /// <summary>
        /// Get array height
        /// </summary>
        /// <returns>Array height in positive value</returns>
        float GetArrayHeight();

        /// <summary>
        /// Get array length
        /// </summary>
        /// <returns>Array length as string</returns>
        string GetArrayLength();

        /// <summary>
        /// Get array depth
        /// </summary>
        /// <returns>Array depth in positive value</returns>
        float GetArrayDepth();

        /// <summary>
        /// Get pulled back array front point load
        /// </summary>
        /// <returns>Pulled back array front point load</returns>
        string GetArrayFrontPointLoad();

        /// <summary>
        /// Get pulled back array rear point load
        /// </summary>
        /// <returns>Pulled back array rear point load</returns>

        string GetArrayRearPointLoad();

        /// <summary>
        /// Get array total weight
        /// </summary>
        /// <returns>Array total weight</returns>
        float GetArrayTotalWeight();

        /// <summary>
        /// Get load limit
        /// </summary>
        /// <returns>Load limit</returns>
        float GetLoadLimit();

        /// <summary>
        /// Get array attachment span
        /// </summary>
        /// <returns>Array attachment span</returns>
        string GetArrayAttachmentSpan();

        /// <summary>
        /// Get cable weight
        /// </summary>
        /// <returns>Cable weight</returns>
        float GetCableWeight();

        /// <summary>
        /// Get Series type
        /// </summary>
        /// <returns>Series</returns>
        string GetSeriesType();

        /// <summary>
        /// Get minimum pull back load
        /// </summary>
        /// <returns>Minimum pull back load</returns>
        string GetMinPullBackLoad();

        /// <summary>
        /// Array has Push back/Pull back?
        /// </summary>
        /// <returns>Array has Push back/Pull back?</returns>
        string HasPullBack();

        /// <summary>
        /// Get the name of the current array
        /// </summary>
        /// <returns>Current array name</returns>
        string GetGroupName();

        /// <summary>
        /// Get array count
        /// </summary>
        /// <returns>Array Count</returns>
        int GetArrayCount();

        /// <summary>
        /// Get speaker count
        /// </summary>
        /// <returns>Speaker Count</returns>
        int GetSpeakerCount();

        /// <summary>
        /// Get accessory count
        /// </summary>
        /// <returns>accessory Count</returns>
        int GetAccessoryCount();

        /// <summary>
        /// Get Array details as a list of speaker details
        /// </summary>
        List<LoudSpeakerDTO> GetArrayDetails();

        /// <summary>
        /// Get the array's vertical angle
        /// </summary>
        /// <returns>Array vertical angle</returns>
        double GetVAngle();

        /// <summary>
        /// Method to get SystemGroup Details
        /// </summary>
        /// <returns>Systemgroup detail as SystemGroupDTO </returns>
        SystemGroupDTO GetSystemGroupDetails();

        /// <summary>
        /// Get speakers and accessories
        /// </summary>
        List<QRCodeSpeakerDTO> GetSpeakerDetails(out List<QRCodeAccessoryDTO> accessories);

        /// <summary>
        /// Get the Ext Bar position input from the customer
        /// </summary>
        /// <returns>Returns the Ext Bar position</returns>
        string GetExtBarPosition();

        /// <summary>
        /// Get position type values only for LeftExtFrameJoiningSurface type box's meldavel result 
        /// </summary>
        /// <param name="uniqueMechanicalId"> loudspeaker unique mechanical id</param>
        string GetPositionType(string uniqueMechanicalId);

        /// <summary>
        /// Get position type, angle and distance of the cabinets to cal. VTA to render the box
        /// </summary>
        /// <param name="uniqueMechanicalId"> MechanicalId of the loudspeaker</param>
        List<CabinetOrientationMELDAVELModel>? GetCabinetsOrientationForMELDAVEL(string uniqueMechanicalId);

        /// <summary>
        /// Method to get Systemgroup Spacing
        /// </summary>
        /// <returns>Spacing in string format</returns>
        string GetSpacing();

        /// <summary>
        /// Method to check whether the systemType is suspended
        /// </summary>
        /// <returns>A boolean confirming systemType as suspended- returns True otherwise false</returns>
        bool IsSuspendedSystem();


        /// <summary>
        /// Method to get GroupId of the systemgroup
        /// </summary>
        /// <returns>GroupID as integer</returns>
        int GetGroupId();

        /// <summary>
        /// Method to get systemGroup type,if it is single or dualted system group
        /// </summary>
        /// <returns>SysytemType as integer</returns>
        int GetSystemType();
        /// <summary>
        /// V angle values used for the ArrayDetails fields, which the builder truncates before
        /// writing.
        /// </summary>
        double GetTopBoxVAngle();
        string GetMeldavelArrayLength();
        /// <summary>
        /// Takes the array H angle after truncation and returns the value to show.
        /// </summary>
        double GetHAngleUI(double arrayHAngle);
        double GetBottomBoxVAngle();

        /// <summary>
        /// Method to get OrientationState of the Horn
        /// </summary>
        /// <returns>OrientationState as integer</returns>
        int GetHornOrientation();
        /// <summary>
        /// Method to get SpacingMethod 
        /// </summary>
        /// <returns>SpacingMethod as string</returns>
        string GetSpacingMethod();

        /// <summary>
        /// Method to get SystemGroupColor 
        /// </summary>
        /// <returns>colourCode as string</returns>
        string GetSystemGroupColor();

        /// <summary>
        /// Method to get Author name 
        /// </summary>
        /// <returns>Author as string</returns>
        string GetAuthor();

        /// <summary>
        /// Method to get Created Date
        /// </summary>
        /// <returns>Created date as string</returns>
        string GetCreatedDate();

        /// <summary>
        /// Method to get Description
        /// </summary>
        /// <returns>Description as string</returns>
        string GetDescription();

        /// <summary>
        /// Method to check whether the systemgroup has auto/manual layout
        /// </summary>
        bool IsLayoutAuto();
    }
}
