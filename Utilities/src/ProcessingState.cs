namespace Utilities
{
    /// <summary>
    /// NotInQueue is -1, so default(ProcessingState) (0) reads as Queued, not as not-in-queue.
    /// Initialize fields explicitly.
    /// </summary>
    public enum ProcessingState
    {
        NotInQueue = -1,             //default value, not in any queue yet
        Queued = 0,           //just queued
        DequeuedByCaller = 1,       //dequeued by the _queueWatcher
        DropIt = 2,                 //drop this update request. Can be done by dequeueing or subsequent update behind this update request
        SentToEngine = 3,           // _queueWatcher Sent it to engine
        DequeuedWhenSentToEngine = 4,       //the control has just been dequeued when it is already sent to Engine
        DequeuedByQueueWatcher = 5,
        SentToSolrozo = 6,
    }
}
