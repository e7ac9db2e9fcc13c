/*
 * Base response for messages routed by connection id and topic. The parameterless constructor
 * leaves all three properties null, and neither constructor sets ErrorType.
 */
namespace PredictionDTO.CAS
{
    public class CASResponse
    {
        public string ConnectionId { get; set; }
        public string Topic { get; set; }
        public string ErrorType { get; set; }

        public CASResponse(string connectionId, string topic)
        {
            ConnectionId = connectionId;
            Topic = topic;
        }

        public CASResponse()
        {

        }
    }
}
