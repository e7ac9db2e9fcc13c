/*
 * Serializable request envelope: a command Guid, the connection id and topic that responses copy,
 * and the panel data payload.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PredictionDTO.CAS
{
    [Serializable]
    public sealed class LACPanelRequest
    {
        [Required] public Guid CommandId { get; set; }

        [Required] public string ConnectionId { get; set; }

        [Required] public LACPanelDataInfo Data { get; set; }

        [Required] public string Topic { get; set; }
    }
}
