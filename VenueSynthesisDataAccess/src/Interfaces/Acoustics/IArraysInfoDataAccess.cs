using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    /// <summary>
    /// Provides access to array settings.
    /// </summary>        
    public interface IArraysInfoDataAccess
    {
        /// <summary>
        /// The bool result reports whether the array was found; the getters below read from the
        /// array selected here.
        /// </summary>
        bool Initialize(string uniqueMechanicalId, string systemGroupArrayId);

        void Uninitialize();

        /// <summary>
        /// Tells whether the values below are in imperial units.
        /// </summary>
        bool IsImperial();

        float GetArrayAttachmentSpan();

        float GetArrayHeight();

        string GetArrayLength();

        float GetArrayDepth();

        /// <summary>
        /// When SuspensionMode = 1 or 5  then FrontPointLoad is a required field.
        /// 
        /// When SuspensionMode = 2  then NO PointLoad values are required.
        /// 
        /// When SuspensionMode = 3 or 4 then BOTH FrontPointLoad and RearPointLoad are required fields.
        /// </summary>
        float? GetArrayFrontPointLoad();

        /// <summary>
        /// When SuspensionMode = 1 or 5  then FrontPointLoad is a required field.
        /// 
        /// When SuspensionMode = 2  then NO PointLoad values are required.
        /// 
        /// When SuspensionMode = 3 or 4 then BOTH FrontPointLoad and RearPointLoad are required fields.
        /// </summary>
        float? GetArrayRearPointLoad();

        float GetArrayTotalWeight();

        float GetLoadLimit();

        float GetCableWeight();

        /// <summary>
        /// Selects which point loads are required, as described on the point load getters.
        /// </summary>
        int GetSuspensionMode();

        int GetSuspensionPointType();

        string GetExtensionBarPosition();

        int? GetExtensionBarLocation();

        string GetArrayType();

        string GetTopFrame();

        string GetBottomFrameType();

        List<string> GetBoxTypes();

        List<int> GetCircuiting();

        string GetFrameOrientation();

        string GetFrontAttachmentPoint();

        List<string> GetPinPositions();

        string GetProjectName();

        string GetProjectDescription();

        string GetGroupName();

        string GetRearAttachmentPoint();

        string GetSpacing();

        string GetSeriesType();

        double GetMinPullBackLoad();

        /// <summary>
        /// Returns int rather than bool.
        /// </summary>
        int HasPullBack();

        /// <summary>
        /// Turns the stored horizontal angle into the angle shown in the UI.
        /// </summary>
        double GetHAngleUI(double arrayHAngle);

        string GetHornOrientation();

        string GetCaster();
        string GetSpacingMethod();
    }
}
