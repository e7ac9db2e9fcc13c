/*
 * Marked Serializable; ties a connection id to a project Guid and a user name.
 */
using System;

namespace PredictionDTO.CAS
{
    [Serializable]
    public sealed class ClientInformation
    {
        public string ConnectionId { get; set; }
        public Guid ProjectId { get; set; }
        public string UserName { get; set; }
    }
}
