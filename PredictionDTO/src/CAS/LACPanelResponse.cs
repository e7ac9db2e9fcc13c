/*
 * Builds the replies to a LACPanelRequest. GALNELIX_Respond copies the request's connection id,
 * topic and command id and sets a status, 200 by default and 500 for errors; each sealed subclass
 * adds a typed Data payload. Most payload classes set Command to "AT_" plus the request command,
 * so a "GET" request yields "AT_GET". Publish messages carry no status or command id and default
 * their topic to "PARAMETER". Attribute-change payloads use the fixed command "PARAM_PUBLISH".
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PredictionDTO.CAS
{
    [System.Serializable]
    public class GALNELIX_Respond : CASResponse
    {
        /// <summary>
        /// Unlike the two constants below, this is static readonly, so it can't serve as a default
        /// parameter value; the error response passes it explicitly.
        /// </summary>
        public static readonly int DEFAULT_FAILURE_STATUS = 500; // Default Error
        public const int DEFAULT_SUCCESS_STATUS = 200; // Default Success
        public const int INTERNAL_STATUS = 100; // for internal method calls

        /// <summary>
        /// Reads ConnectionId, Topic and CommandId from the request, so a null request throws
        /// before any status is set.
        /// </summary>
        public GALNELIX_Respond(LACPanelRequest request, int status = DEFAULT_SUCCESS_STATUS) : base(request.ConnectionId, request.Topic)
        {
            Status = status;
            CommandId = request.CommandId;
        }

        [Required] public Guid CommandId { get; set; }
        public int Status { get; set; }
    }

    [System.Serializable]
    public sealed class GALNELIX_GetParamResponse : GALNELIX_Respond
    {
        public GALNELIX_GetParamResponse(LACPanelRequest request) : base(request, DEFAULT_SUCCESS_STATUS)
        {
        }

        /// <summary>
        /// Starts null; the caller must assign the payload after construction, as with the
        /// subscribe, unsubscribe, set and attribute-change responses.
        /// </summary>
        [Required] public LACPanelGetParamResponseInfo Data { get; set; }
    }

    [System.Serializable]
    public sealed class GALNELIX_GetAttributeChangeResponse : GALNELIX_Respond
    {
        public GALNELIX_GetAttributeChangeResponse(LACPanelRequest request) : base(request, DEFAULT_SUCCESS_STATUS)
        {
        }

        [Required] public AttributeChangeResponseInfo Data { get; set; }
    }

    [System.Serializable]
    public sealed class GALNELIX_ErrorResponse : GALNELIX_Respond
    {
        /// <summary>
        /// Prebuilds the error payload from the request. A "GET" on path "/x" gives Command
        /// "AT_GET" and message "Error : Unknown parameter /x". request.Data and its idInfo must be
        /// non-null here.
        /// </summary>
        public GALNELIX_ErrorResponse(LACPanelRequest request) : base(request, DEFAULT_FAILURE_STATUS)
        {
            Data = new LACPanelErrorResponseInfo();
            Data.Command = "AT_" + request.Data.command;
            Data.message = "Error : Unknown parameter " + request.Data.idInfo.Path;
        }

        [Required] public LACPanelErrorResponseInfo Data { get; set; }

        /// <summary>
        /// Replaces only the message; Command and the 500 status stay as built.
        /// </summary>
        public void SetErrorMsg(string msg)
        {
            Data.message = msg;
        }
    }

    [System.Serializable]
    public sealed class GALNELIX_SubscribeResponse : GALNELIX_Respond
    {
        public GALNELIX_SubscribeResponse(LACPanelRequest request) : base(request, DEFAULT_SUCCESS_STATUS)
        {
        }

        [Required] public LACPanelSubPubResponseInfo Data { get; set; }
    }

    [System.Serializable]
    public sealed class GALNELIX_UnSubscribeResponse : GALNELIX_Respond
    {
        public GALNELIX_UnSubscribeResponse(LACPanelRequest request) : base(request, DEFAULT_SUCCESS_STATUS)
        {
        }

        [Required] public LACPanelUnSubResponseInfo Data { get; set; }
    }

    [System.Serializable]
    public sealed class GALNELIX_Publish : CASResponse
    {
        /// <summary>
        /// Three ways in: copy the connection id and topic from a request, pass them directly with
        /// the topic defaulting to "PARAMETER", or leave the connection id null with topic
        /// "PARAMETER".
        /// </summary>
        public GALNELIX_Publish(LACPanelRequest request) : base(request.ConnectionId, request.Topic)
        {
        }

        public GALNELIX_Publish(string connectionId, string topic = "PARAMETER") : base(connectionId, topic)
        {
        }

        public GALNELIX_Publish()
        {
            Topic = "PARAMETER";
        }

        [Required] public LACPanelSubPubResponseInfo Data { get; set; }
    }

    [System.Serializable]
    public sealed class GALNELIX_SetParamResponse : GALNELIX_Respond
    {
        public GALNELIX_SetParamResponse(LACPanelRequest request) : base(request, DEFAULT_SUCCESS_STATUS)
        {
        }

        [Required] public LACPanelSetParamResponseInfo Data { get; set; }
    }


    [System.Serializable]
    public abstract class LACPanelResponseInfo
    {
        /// <summary>
        /// Protected, so only the payload subclasses can create instances.
        /// </summary>
        protected LACPanelResponseInfo()
        {
        }

        [Required] public string Command { get; set; }
    }

    public sealed class LACPanelErrorResponseInfo : LACPanelResponseInfo
    {
        /// <summary>
        /// No constructor here; GALNELIX_ErrorResponse fills Command and message.
        /// </summary>
        [Required] public string message { get; set; }
    }

    public sealed class LACPanelUnSubResponseInfo : LACPanelResponseInfo
    {
        /// <summary>
        /// Sets fixed confirmation text alongside the "AT_" command.
        /// </summary>
        public LACPanelUnSubResponseInfo(LACPanelRequest panelRequest)
        {
            Command = "AT_" + panelRequest.Data.command;
            message = "Unsubscribed successfully";
        }

        [Required] public string message { get; set; }
    }

    public sealed class LACPanelSetParamResponseInfo : LACPanelResponseInfo
    {
        public LACPanelSetParamResponseInfo(LACPanelRequest panelRequest)
        {
            Command = "AT_" + panelRequest.Data.command;
            message = "SET successful";
        }

        [Required] public string message { get; set; }
    }

    [System.Serializable]
    public sealed class LACPanelGetParamResponseInfo : LACPanelResponseInfo
    {
        /// <summary>
        /// Sets only Command; parentClassName, parentName and hcontrolInfo are left for the caller
        /// to fill.
        /// </summary>
        public LACPanelGetParamResponseInfo(LACPanelRequest panelRequest)
        {
            Command = "AT_" + panelRequest.Data.command;
        }
        [Required] public string parentClassName { get; set; }

        [Required] public string parentName { get; set; }

        [Required] public LACPanelParameterInfo hcontrolInfo { get; set; }
    }

    [System.Serializable]
    public sealed class LACPanelSubPubResponseInfo : LACPanelResponseInfo
    {
        /// <summary>
        /// Private, so callers go through GetSubResponseInfo, which also sets Command. The
        /// request's IdInfo instance is shared rather than copied, and value stays null.
        /// </summary>
        private LACPanelSubPubResponseInfo(LACPanelRequest panelRequest)
        {
            format = panelRequest.Data.format;
            idInfo = panelRequest.Data.idInfo;
        }

        [Required] public string format { get; set; }
        [Required] public IdInfo idInfo { get; set; }
        [Required] public object value { get; set; }

        /// <summary>
        /// Example: a "SUBSCRIBE" request with path "/a" yields Command "AT_SUBSCRIBE", the same
        /// format and idInfo, and a null value for the caller to set.
        /// </summary>
        public static LACPanelSubPubResponseInfo GetSubResponseInfo(LACPanelRequest panelRequest)
        {
            var info = new LACPanelSubPubResponseInfo(panelRequest);
            info.Command = "AT_" + panelRequest.Data.command;
            return info;
        }
    }

    [System.Serializable]
    public sealed class AttributeChangeResponseInfo : LACPanelResponseInfo
    {
        /// <summary>
        /// Fixed command, unrelated to any request; idInfo and hcontrolInfo start null and must be
        /// assigned.
        /// </summary>
        public AttributeChangeResponseInfo()
        {
            Command = "PARAM_PUBLISH";
        }

        [Required] public string publishType { get; set; } = "ATTRIBUTE_CHANGE";
        [Required] public string attribute { get; set; } = "Flags";
        [Required] public IdInfo idInfo { get; set; }
        [Required] public LACPanelParameterInfo hcontrolInfo { get; set; }
    }
}
