/*
 * Runs requests one at a time through a process-wide queue. When nothing is pending,
 * EnQueueRequest marks a request SentToSolrozo and invokes its delegate on the calling thread.
 * Otherwise it marks same-category entries DropIt and appends the new one as Queued. Completion is
 * reported through DequeueRequest or DequeAndProcessNextQueue, and entries leave only from the
 * head; others are just re-marked. ProcessNextRequest then discards marked heads and starts the
 * next Queued entry. A dictionary refuses duplicate identifiers and a blacklist refuses dropped or
 * retired ones, and all this static state lasts until ClearRequestQueue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public static class RequestQueue
    {
        /// <summary>
        /// Identifiers that EnQueueRequest refuses. Entries are added on drop, on some dequeues and
        /// for unknown ids, and removed only by ClearRequestQueue.
        /// </summary>
        private static HashSet<string> BlackListedRequests = new HashSet<string>();

        /// <summary>
        /// Kept in arrival order; only the head can actually be dequeued.
        /// </summary>
        private static ConcurrentQueue<QueueData> RequestsQueue = new ConcurrentQueue<QueueData>();

        /// <summary>
        /// Mirrors the queue by identifier, so a second request with the same id is refused while
        /// the first is still queued.
        /// </summary>
        private static Dictionary<string, QueueData> RequestCollection = new Dictionary<string, QueueData>();

        public static event EventHandler OnMarkToSend;

        /// <summary>
        /// Only the first element is read. A request of that category is blacklisted when it leaves
        /// the head, so its id cannot be queued again.
        /// </summary>
        public static string[] CategoryKey { get; set; } = new string[] { "SoUpdate" };

        private static bool DropSignalR = false;

        public static bool EnQueueRequest(QueueData requestItem)
        {
            if (!RequestCollection.ContainsKey(requestItem.GetItemIdentifier()))
            {
                if (BlackListedRequests.Contains(requestItem.GetItemIdentifier()))
                {
                    return false;
                }

                // When nothing is pending, the request is marked SentToSolrozo before it runs, so a
                // re-entrant enqueue sees it as pending.
                if (IsNextInCommand())
                {
                    requestItem.SetProcessingState(ProcessingState.SentToSolrozo);
                    RequestsQueue.Enqueue(requestItem);

                    PrintRequestQueue("After Enqueue");
                    RequestCollection.Add(requestItem.GetItemIdentifier(), requestItem);
                    ProcessTheRequest(requestItem);

                    return true;
                }
                else
                {
                    // Marks every same-category entry not already DropIt, including one already
                    // running. Marked entries stay queued until they reach the head.
                    foreach (var item in RequestsQueue)
                    {
                        if (item.GetProcessingState() != ProcessingState.DropIt && requestItem.IsASimilarCategory(item))
                        {
                            PredictionLogger.Information(item.GetItemIdentifier() + "  is marked for dropping  " + DateTime.Now.ToString("dd MMMM yyyy HH:mm:ss.fff"));
                            item.SetProcessingState(ProcessingState.DropIt);
                        }
                    }
                    if (IsNextInCommand())
                    {
                        requestItem.SetProcessingState(ProcessingState.SentToSolrozo);
                        RequestsQueue.Enqueue(requestItem);

                        PrintRequestQueue("After Enqueue");
                        RequestCollection.Add(requestItem.GetItemIdentifier(), requestItem);
                        ProcessTheRequest(requestItem);

                        return true;
                    }
                    else
                    {
                        // Left Queued and not started; ProcessNextRequest starts it once
                        // everything ahead of it has left the queue.
                        RequestsQueue.Enqueue(requestItem);
                        RequestCollection.Add(requestItem.GetItemIdentifier(), requestItem);
                        return true;
                    }
                }
            }
            PredictionLogger.Information("RequestId:  " + requestItem + " Cannot be queued. RequestQueue has similar request " + DateTime.Now.ToString("dd MMMM yyyy HH:mm:ss.fff"));
            return false;
        }

        /// <summary>
        /// Runs the delegate synchronously. The request counts as finished right afterwards unless
        /// the delegate left it at the head in SentToEngine. For example, a delegate that calls
        /// SetState(id, SentToEngine) keeps it queued until DequeueRequest is called for that id.
        /// </summary>
        private static void ProcessTheRequest(QueueData requestItem)
        {
            requestItem.GetActionDelegate().Invoke(requestItem.GetQueueItem());
            if (IfRequestProcessed(requestItem.GetItemIdentifier()))
            {
                DequeAndProcessNextQueue(requestItem.GetItemIdentifier());
            }
        }

        /// <summary>
        /// The dequeue result is ignored, so the next head is examined even when this id was not
        /// the head and was only re-marked.
        /// </summary>
        public static void DequeAndProcessNextQueue(string itemIdentifier)
        {
            DequeueRequest(itemIdentifier, out ProcessingState nextAction);
            ProcessNextRequest(out QueueData nextItem);
        }

        /// <summary>
        /// True only when the queue is empty or every entry is in a state other than Queued,
        /// SentToEngine, SentToSolrozo or DropIt.
        /// </summary>
        public static bool IsNextInCommand()
        {
            return RequestsQueue.Count == 0 || NothingToBeWaitedOn();
        }

        /// <summary>
        /// Queued, SentToEngine, SentToSolrozo and DropIt count as pending. For example, a queue
        /// holding only a DequeuedByCaller entry lets the next request run at once while that entry
        /// is still queued.
        /// </summary>
        private static bool NothingToBeWaitedOn()
        {
            foreach (var item in RequestsQueue)
            {
                if (item.GetProcessingState() == ProcessingState.Queued ||
                    item.GetProcessingState() == ProcessingState.SentToEngine ||
                    item.GetProcessingState() == ProcessingState.SentToSolrozo ||
                    item.GetProcessingState() == ProcessingState.DropIt)
                {
                    return false;
                }
            }
            return true;
        }

        public static void DropAllPreviousRequest()
        {
            // Entries are marked, not removed; they leave when ProcessNextRequest finds them at
            // the head. The flag is set only if the queue holds at least one entry.
            foreach (var item in RequestsQueue)
            {
                PredictionLogger.Information("DropAllPreviousRequest - RequestId: {0}  , RequestStatus: {1}  , CategoryKey: {2}  , ActionDelegate: {3} ",
                    item.GetItemIdentifier(),
                    item.GetProcessingState(),
                    item.GetcategoryKey(),
                    item.GetActionDelegate().Method.Name);
                item.SetProcessingState(ProcessingState.DropIt);
                SetDropSignalRFlag();
                BlackListedRequests.Add(item.GetItemIdentifier());
            }
        }

        public static bool CanQueueThisRequest()
        {
            return AppSettingsHelper.UseQueueing;
        }

        /// <summary>
        /// Looks at the first entry with this id and returns false only if that entry is the head
        /// and is SentToEngine. An id not in the queue counts as processed.
        /// </summary>
        private static bool IfRequestProcessed(string itemIdentifier)
        {
            bool itemFound = RequestsQueue.TryPeek(out QueueData requestItem);
            if (itemFound)
            {
                foreach (var item in RequestsQueue)
                {
                    if (itemIdentifier.Equals(item.GetItemIdentifier()))
                    {
                        if (requestItem.GetItemIdentifier().Equals(itemIdentifier))
                        {
                            if (requestItem.GetProcessingState() == ProcessingState.SentToEngine)
                            {
                                return false;
                            }
                        }
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// nextAction reports either the head's state before removal or the new state given to an
        /// entry behind the head.
        /// </summary>
        public static bool DequeueRequest(string itemIdentifier, out ProcessingState nextAction)
        {
            nextAction = ProcessingState.NotInQueue;
            bool itemFound = RequestsQueue.TryPeek(out QueueData requestItem);
            if (itemFound)
            {
                foreach (var item in RequestsQueue)
                {
                    if (itemIdentifier.Equals(item.GetItemIdentifier()))
                    {
                        if (requestItem.GetItemIdentifier().Equals(itemIdentifier))
                        {
                            nextAction = requestItem.GetProcessingState();
                            bool dequeAccepted = RequestsQueue.TryDequeue(out requestItem);
                            PrintRequestQueue("After Dequeue");
                            if (dequeAccepted)
                            {
                                RequestCollection.Remove(itemIdentifier);
                                // With the default CategoryKey, finishing a "SoUpdate" request
                                // bars its id from being queued again until ClearRequestQueue.
                                if (requestItem.GetcategoryKey() == CategoryKey.FirstOrDefault())
                                {
                                    BlackListedRequests.Add(itemIdentifier);
                                }
                            }
                            return dequeAccepted;
                        }
                        else //A request Id is been dequeued before its dequing order.First Item inque will be dequeued first.
                        {
                            // An entry behind the head cannot leave yet. A running one becomes
                            // DequeuedWhenSentToEngine and a waiting one becomes DequeuedByCaller;
                            // ProcessNextRequest discards either once it reaches the head.
                            nextAction = item.GetProcessingState();
                            if (nextAction == ProcessingState.SentToEngine)
                            {
                                nextAction = ProcessingState.DequeuedWhenSentToEngine;
                                item.SetProcessingState(nextAction);
                                return false;
                            }
                            if (nextAction == ProcessingState.Queued)
                            {
                                //it is in queue, lets dequeue for consistency in signalR processing,since someone waiting on deque.
                                //yet to be picked up by queue watcher processing
                                nextAction = ProcessingState.DequeuedByCaller;
                                item.SetProcessingState(nextAction);
                                return false;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // Reached when the id is absent or when an entry behind the head is DropIt. For
            // example, DequeueRequest("r7") on an empty queue blacklists r7, so a later
            // EnQueueRequest for r7 returns false.
            if (nextAction == ProcessingState.NotInQueue || nextAction == ProcessingState.DropIt)
            {
                PredictionLogger.Information(itemIdentifier + "  is blacklisted  " + DateTime.Now.ToString("dd MMMM yyyy HH:mm:ss.fff"));
                BlackListedRequests.Add(itemIdentifier);
            }
            return false;
        }

        /// <summary>
        /// Reports a state only when the id is at the head; an id further back, or absent, yields
        /// NotInQueue. On an empty queue the loop never runs, so the unset peek result is never
        /// read.
        /// </summary>
        public static void GetCurrentAction(string itemIdentifier, out ProcessingState nextAction)
        {
            nextAction = ProcessingState.NotInQueue;
            bool itemFound = RequestsQueue.TryPeek(out QueueData requestItem);

            foreach (var item in RequestsQueue)
            {
                if (itemIdentifier.Equals(item.GetItemIdentifier()))
                {
                    if (requestItem.GetItemIdentifier().Equals(itemIdentifier))
                    {
                        nextAction = requestItem.GetProcessingState();
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// True only when the id is the head; an id queued behind the head returns false.
        /// </summary>
        public static bool IsAnItemInTheQueue(string itemIdentifier)
        {
            bool itemFound = RequestsQueue.TryPeek(out QueueData requestItem);

            if (itemFound)
            {
                foreach (var item in RequestsQueue)
                {
                    if (itemIdentifier.Equals(item.GetItemIdentifier()))
                    {
                        return requestItem.GetItemIdentifier().Equals(itemIdentifier);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Changes the first entry with this id and does nothing if none matches; RequestCollection
        /// is not touched.
        /// </summary>
        public static void SetState(string itemIdentifier, ProcessingState processingState)
        {
            foreach (var item in RequestsQueue)
            {
                if (itemIdentifier.Equals(item.GetItemIdentifier()))
                {
                    item.SetProcessingState(processingState);
                    return;
                }
            }
        }

        public static void PrintRequestQueue(string msg)
        {
            PredictionLogger.Information(msg + "    " + DateTime.Now.ToString("dd MMMM yyyy HH:mm:ss.fff"));
            foreach (var item in RequestsQueue)
            {
                PredictionLogger.Information("RequestId: {0}  , RequestStatus: {1}  , CategoryKey: {2}  , ActionDelegate: {3} ",
                    item.GetItemIdentifier(),
                    item.GetProcessingState(),
                    item.GetcategoryKey(),
                    item.GetActionDelegate().Method.Name);
            }
        }

        /// <summary>
        /// Returns true whenever the queue had a head on entry, whatever was done with it.
        /// </summary>
        private static bool ProcessNextRequest(out QueueData requestItem)
        {
            if (RequestsQueue.TryPeek(out requestItem)) //Still in Queue, peek for the next action
            {
                switch (requestItem.GetProcessingState())
                {
                    // Discarded heads are removed without being blacklisted. The recursion repeats
                    // this for each such head in a row, then acts on the first head of another
                    // state.
                    case ProcessingState.DropIt:
                    case ProcessingState.DequeuedWhenSentToEngine:
                    case ProcessingState.DequeuedByCaller:
                        if (RequestsQueue.TryDequeue(out requestItem))
                        {
                            RequestCollection.Remove(requestItem.GetItemIdentifier());
                            PredictionLogger.Information("ProcessNextRequest : request was marked for dropping, Hence Dequeued it and proceed with next Item in Q");
                            ProcessNextRequest(out requestItem);
                        }
                        break;
                    // Starting it may finish it at once and recurse back here through
                    // DequeAndProcessNextQueue.
                    case ProcessingState.Queued:
                        requestItem.SetProcessingState(ProcessingState.SentToSolrozo);
                        ProcessTheRequest(requestItem);
                        break;
                    case ProcessingState.DequeuedByQueueWatcher: //Allready Processed, hence do nothing
                        break;
                    case ProcessingState.SentToSolrozo:     //lets still wait since it yet to call deque.
                        break;
                    // A SentToEngine head also lands here and stays until DequeueRequest is called
                    // for it.
                    default:
                        break;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the queue, the duplicate map, the blacklist and the drop flag. This is the only
        /// way a blacklisted id becomes queueable again.
        /// </summary>
        public static void ClearRequestQueue()
        {
            if (!RequestsQueue.IsEmpty)
            {
                RequestsQueue.Clear();
            }
            BlackListedRequests.Clear();
            RequestCollection.Clear();
            ResetDropSignalRFlag();
        }

        public static bool IsNotACurbedRequest(string requestId)
        {
            if (BlackListedRequests.Contains(requestId))
            {
                PredictionLogger.Information($"RequestId: {requestId} Is Marked for Curbing");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set by DropAllPreviousRequest or SetDropSignalRFlag, and cleared by ResetDropSignalRFlag
        /// or ClearRequestQueue.
        /// </summary>
        public static bool ShouldDropSignalR()
        {
            return DropSignalR;
        }

        public static void ResetDropSignalRFlag()
        {
            DropSignalR = false;
        }

        public static void SetDropSignalRFlag()
        {
            DropSignalR = true;
        }

        /// <summary>
        /// Counts every entry, including ones marked for dropping that have not yet reached the
        /// head.
        /// </summary>
        public static int GetQueueCount()
        {
            return RequestsQueue.Count;
        }

    }
}
