using Infrastructure.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Infrastructure
{
    /// <summary>
    /// Tracks arrays whose load is still running. It calls IArrayLoaderWatcher.Notify for each
    /// registered request once every array that request waits on has completed.
    /// </summary>
    public class LoadArraysNotifier : ILoadArraysNotifier
    {
        /// <summary>
        /// This is a plain List, not thread-safe, while the watchers live in a
        /// ConcurrentDictionary. Do not assume both collections are synchronized together.
        /// </summary>
        private readonly List<string> _loadArraysInProgress = new List<string>();
        private readonly ConcurrentDictionary<string, LoadArrayWatcher> _loadArrayWatchers = new ConcurrentDictionary<string, LoadArrayWatcher>();
        /// <summary>
        /// This method add system group array ids to the system group array ids list for which load array process is started.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids for which load array process is started.</param>
        public void Add(List<string> systemGroupArrayIds) => _loadArraysInProgress.AddRange(systemGroupArrayIds);

        /// <summary>
        /// This method removes the system group array ids from the system group array ids list for which load array process is completed.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids for which load array process is completed.</param>
        public void Remove(List<string> systemGroupArrayIds)
        {
            // Ids are removed first, then observers are checked against the ids passed in this
            // call and the ids still in progress, so a watcher spanning several Remove calls is
            // matched once its last id completes.
            _loadArraysInProgress.RemoveAll(x => systemGroupArrayIds.Contains(x));
            NotifyObservers(systemGroupArrayIds);
        }

        /// <summary>
        /// This method notifies whether load array process is completed for all system group array ids or not.
        /// </summary>
        /// <param name="requestId">The request id</param>
        /// <param name="loadArrayWatcher">The load array watcher</param>
        public void NotifyWhenReady(string requestId, LoadArrayWatcher loadArrayWatcher)
        {
            // Registering again with the same request id replaces the previous watcher.
            _loadArrayWatchers[requestId] = loadArrayWatcher;

            // Despite its name, this flag is true when some id is still loading. In that case
            // notification waits for a later Remove.
            var readyForObservers = false;
            var systemGroupArrayIds = loadArrayWatcher.SystemGroupArrayIds;
            foreach (var id in systemGroupArrayIds)
            {
                if (_loadArraysInProgress.Contains(id))
                {
                    readyForObservers = true;
                    break;
                }
            }
            if (!readyForObservers)
            {
                // Nothing is pending, so the caller may be notified immediately, during this call.
                // For example, ids {a,b} with none in progress notify right away.
                NotifyObservers(systemGroupArrayIds);
            }
        }

        /// <summary>
        /// This method will returns the system group array ids for which load array process is in progress.
        /// </summary>
        public List<string> GetSystemGroupArrayIdsForWhichLoadArrayIsInProgress() => _loadArraysInProgress;

        /// <summary>
        /// This method notifies load array complete flag to the load array watchers.
        /// </summary>
        /// <param name="loadArrayCompleteForSystemGroupArrayIds">The list of system group array ids for which array load process is complete.</param>
        private void NotifyObservers(List<string> loadArrayCompleteForSystemGroupArrayIds)
        {
            // Matches are collected first and removed afterwards, so the dictionary is not
            // modified while it is being enumerated.
            var observersToRemove = new Dictionary<string, LoadArrayWatcher>();
            foreach (var loadArrayWatcher in _loadArrayWatchers)
            {
                var requestIdIsReady = true;
                var systemGroupArrayIds = loadArrayWatcher.Value.SystemGroupArrayIds;
                foreach (var id in systemGroupArrayIds)
                {
                    // A watcher with an empty id list always counts as ready.
                    if (!loadArrayCompleteForSystemGroupArrayIds.Contains(id) && _loadArraysInProgress.Contains(id))
                    {
                        requestIdIsReady = false;
                        break;
                    }
                }
                if (requestIdIsReady)
                {
                    observersToRemove.Add(loadArrayWatcher.Key, loadArrayWatcher.Value);
                }
            }
            foreach (var observer in observersToRemove)
            {
                // The watcher is removed before notifying, so each request is notified at most
                // once. Sender must implement IArrayLoaderWatcher, or the cast yields null and the
                // Notify call throws.
                _loadArrayWatchers.TryRemove(observer.Key, out var item);
                (observer.Value.Sender as IArrayLoaderWatcher).Notify(observer.Key);
            }
        }

        ~LoadArraysNotifier()
        {
        }
    }
}
