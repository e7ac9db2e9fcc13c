/*
 * Holds one request for RequestQueue: the payload, an identifier used for lookups, a category key
 * that groups requests replacing each other, the delegate that does the work, and a
 * ProcessingState that starts at Queued. Every state change logs the whole queue through
 * RequestQueue.PrintRequestQueue.
 */
using System;
using System.Runtime.CompilerServices;

[assembly:InternalsVisibleTo("Tests")]

namespace Utilities
{
    public class QueueData
    {
        private object _queueItem;
        private ProcessingState _processingState;
        private string _categoryKey;
        private string _itemIdentifier;
        private Action<object> _actionDelegate;

        public QueueData(string categoryKey, object queueItem, string itemIdentifier, Action<object> actionDelegate)
        {
            _queueItem = queueItem;
            _categoryKey = categoryKey;
            _itemIdentifier = itemIdentifier;
            _processingState = ProcessingState.Queued;

            _actionDelegate = actionDelegate;
        }

        /// <summary>
        /// Always returns true. No transition is checked, so any state can follow any other.
        /// </summary>
        public bool SetProcessingState(ProcessingState newState)
        {
            _processingState = newState;
            RequestQueue.PrintRequestQueue("After State Change");
            return true;
        }

        public ProcessingState GetProcessingState()
        {
            return _processingState;
        }

        public object GetQueueItem()
        {
            return _queueItem;
        }
        public string GetcategoryKey()
        {
            return _categoryKey;
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison; throws NullReferenceException when this item's own
        /// category key is null.
        /// </summary>
        public bool IsASimilarCategory(QueueData queue)
        {
            return _categoryKey.Equals(queue.GetcategoryKey());
        }
        public string GetItemIdentifier()
        {
            return _itemIdentifier;
        }
        public Action<object> GetActionDelegate()
        {
            return _actionDelegate;
        }
    }
}
