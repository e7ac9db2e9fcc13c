using PredictionDTO.CAS;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Defines methods for Component As Service.
    /// </summary>
    public interface IComponentAsService
    {
        /// <summary>
        /// Gets the default filters based on ampType from the global settings db.
        /// </summary>
        /// <param name="amplificationType"> type of ampliifier </param>
        /// <param name="defaultFilters"> the out param where the default filters present inthe global settings db is assigned </param>
        /// <returns> a bool indicating whether the function call is sucessfuly or not </returns>
        bool GetDefaultFilters(CommonSgfEnums.AmplificationType amplificationType, out Dictionary<string, PredictionDTO.Ucf.Filter> defaultFilters);

        /// <summary>
        /// Onboards selected array.
        /// </summary>
        /// <param name="currentArrayInfo">the dto having array Info</param>
        /// <returns>status boolean</returns>
        bool OnboardSelectedArray(PredictionDTO.FEResponse.CurrentArrayInfoDTO currentArrayInfo);

        /// <summary>
        /// Gets the attribute change response from GALNELIX SDK.
        /// </summary>
        /// <param name="request">The galnelix request </param>
        /// <param name="callback">The callback function.</param>
        /// <returns>a Task</returns>
        Task GetAttributeChangeResponseForMasterBypass(LACPanelRequest request, Action<CASResponse> callback);

        /// <summary>
        /// Gets the Param response.
        /// </summary>
        /// <param name="request">The galnelix request </param>
        /// <param name="callback">The callback function.</param>
        /// <returns></returns>
        Task GetParamResponse(LACPanelRequest request, Action<CASResponse> callback);

        /// <summary>
        /// Gets the Sub response.
        /// </summary>
        /// <param name="request">The galnelix request </param>
        /// <param name="callback">The callback function.</param>
        /// <returns></returns>
        Task GetSubResponse(LACPanelRequest request, Action<CASResponse> callback);

        /// <summary>
        /// Gets the UnSub response.
        /// </summary>
        /// <param name="request">The galnelix request </param>
        /// <param name="callback">The callback function.</param>
        /// <returns></returns>
        Task GetUnSubResponse(LACPanelRequest request, Action<CASResponse> callback);

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <param name="idInfo">The identifier information.</param>
        /// <param name="jsonElement">The value.</param>
        /// <param name="incomingFormatControl">The incoming format control.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        Task<bool> SetParameterValue(IdInfo idInfo, JsonElement jsonElement, _FormatControl incomingFormatControl, Action<CASResponse> callback);

        /// <summary>
        /// Bumps the parameter value.
        /// </summary>
        /// <param name="idInfo">The identifier information.</param>
        /// <param name="bumpValue">The bump value.</param>
        /// <param name="callback">The callback.</param>
        /// <returns></returns>
        Task<bool> BumpParameterValue(IdInfo idInfo, double bumpValue, Action<CASResponse> callback);

        /// <summary>
        /// Sets the call back function.
        /// </summary>
        /// <param name="callback">The callback.</param>
        void SetCallBackFunc(Action<CASResponse> callback);

        /// <summary>
        /// Clears the subscriptions.
        /// </summary>
        void ClearSubscriptions();
        
        /// <summary>
        /// Drop all arrays from GALNELIX
        /// </summary>
        void DropAllArrays();

        /// <summary>
        /// Dropss the removed arrays from GALNELIX
        /// </summary>
        /// <param name="arrayIds"></param>
        void DropRemovedArrays(List<string> arrayIds);
    }
}
