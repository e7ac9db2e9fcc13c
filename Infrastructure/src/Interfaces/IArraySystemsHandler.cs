/*
 * Declares the requests made on system groups and their arrays, such as adding, duplicating,
 * renaming, deleting, moving, mirroring, soloing, collapsing and transforming, plus queries for
 * series, 3D info and acoustic data. Most members take serialized content strings and return
 * nothing. GetCurrentArrayInfoRequest is the only member that hands data back, through a bool
 * result and an out parameter.
 */
using PredictionDTO.ArrayTemplate;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling array systems
    /// </summary>
    public interface IArraySystemsHandler
    {
        void AddSystemGroupRequest(string systemGroupDetails, string action);
        /// <summary>
        /// Takes a list of ids, so one call can act on several system groups;
        /// DeleteSystemGroupRequest and DeleteSystemGroupArrayRequest take the same list shape.
        /// </summary>
        void DuplicateSystemGroupRequest(List<string> systemGroupIds, string action);
        void DeleteSystemGroupRequest(List<string> systemGroupIds);
        void RenameSystemGroupRequest(string systemId, string name);
        void GetSeriesRequest();
        void GetArray3DInfoRequest(Array3DInfoRequestModel array3DInfoRequestModel);
        void SystemGroupOperationRequest(string content, string action);
        void CabinetsOperationRequest(string content, string action);
        void SystemGroupCollapseExpandRequest(string content, string action);
        void ArrayCollapseExpandRequest(string content, string action);
        void SoloArrayRequest(string systemGroupArrayId, bool state, string action);
        void SoloGroupRequest(string systemGroupId, bool state, string action);

        /// <summary>
        /// Sets the rays states per system group array
        /// </summary>
        /// <param name="body">raySoloToggleAcousting2DDto serialized object.</param>
        void SetRaysRequest(string body);

        void RenameSystemGroupArrayRequest(string systemGroupArrayId, string name);
        void TransformArraysRequest(string arraysData, string actionName, bool isVAngle);
        void DeleteSystemGroupArrayRequest(List<string> systemGroupArrayIds);
        void AutoSplay(string systemGroupArrayId, float overshootAngle);
        /// <summary>
        /// Pairs a bool result with the out DTO in the try pattern, so a caller should check the
        /// result before using currentArrayInfoResponseDTO.
        /// </summary>
        bool GetCurrentArrayInfoRequest(string body, out PredictionDTO.FEResponse.CurrentArrayInfoResponseDTO currentArrayInfoResponseDTO);
        void CopyFirstPosition(string assetId);
        void GetAcousticData();
        void MoveSystemGroupRequest(string moveSystemGroupDetail);
        void RenameSystemGroupsAndArraysRequest(string body, string action);
        void UpdateArrayPositions(string body, double spacing, string assetId);
        void MirrorSystemGroupRequest(string systemId, string axis);
        void UpdateSystemGroupColor(string systemGroupId, string color);
        void HideShowImpactPoints(string body);
    }
}
