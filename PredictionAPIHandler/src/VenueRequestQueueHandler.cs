using Utilities;

namespace PredictionAPIHandler.Handlers;

public static class VenueRequestQueueHandler
{

    /// <summary>
    /// When queueing is not allowed the callback runs at once on the calling thread, so callers
    /// must handle both synchronous and deferred execution.
    /// </summary>
    public static void ProcessRequest(string requestId,RequestQueueDataForVenue requestQueueDataForVenue, Action<object> requestCallBack, string categoryKey = "")
    {
        //validates if the request can be queued
        if (RequestQueue.CanQueueThisRequest())
        {
            // An empty category key becomes the request id, so each such request gets its own
            // category.
            categoryKey = string.IsNullOrEmpty(categoryKey) ? requestId : categoryKey;
            
            //sets a requestIdentifier for the queue item for tracking
            var requestIdentifierForQueue = requestId;
            
            //enqueues the request
            RequestQueue.EnQueueRequest(new QueueData(categoryKey, requestQueueDataForVenue, requestIdentifierForQueue, requestCallBack));
        }
        else
        {
            requestCallBack.Invoke(requestQueueDataForVenue);
        }
    }
}
