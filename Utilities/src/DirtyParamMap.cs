using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using CommonSgfEnums;

namespace Utilities
{
    /// <summary>
    /// Collects changed parameters per group and circuit, and flushes them through UpdateDB either
    /// on a 500 ms timer or on demand.
    /// </summary>
    public static class DirtyParamMap
    {
        private static ConcurrentDictionary<string, Dictionary<string, HashSet<string>>> ChangedParameters;
        private static ConcurrentDictionary<string, DateTime> ChangedGroupIds;

        private static DateTime LastDbUpdateTime;
        private static System.Timers.Timer SweepTimer;

        public static event EventHandler UpdateDB;

        static DirtyParamMap()
        {
            ChangedParameters = new ConcurrentDictionary<string, Dictionary<string, HashSet<string>>>();
            ChangedGroupIds = new ConcurrentDictionary<string, DateTime>();

            LastDbUpdateTime = DateTime.Now;//initialize to something
            SweepTimer = new System.Timers.Timer(500);
            SweepTimer.Elapsed += SweepTimer_Elapsed;
            SweepTimer.AutoReset = true;
            SweepTimer.Enabled = false;
        }

        private static void SweepTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs the sweep off the timer thread, so two sweeps can overlap.
            Task.Run(() => { UpdateDBWithChangedParams(_SweepType.TIME_KEEPER_SWEEP); });//async
        }

        public static void AddParamForDbUpdate(string systemGroupId, string circuitName, string paramId)
        {
            // The inner Dictionary and HashSet are not thread-safe; access to a group's entries is
            // locked on that group's dictionary.
            Dictionary<string, HashSet<string>> groupParams = ChangedParameters.GetOrAdd(systemGroupId, key => new Dictionary<string, HashSet<string>>());
            lock (groupParams)
            {
                if (groupParams.ContainsKey(circuitName) == false)
                {
                    groupParams.Add(circuitName, new HashSet<string>());
                }

                //making sure param is in param/Derived format
                string deRivedForm = paramId.Substring(0, paramId.LastIndexOf("/"));
                // Keeps the second-to-last path segment: "a/b/gain/value" records "gain". A paramId
                // without "/" throws.
                deRivedForm = deRivedForm.Substring(deRivedForm.LastIndexOf("/") + 1);
                groupParams[circuitName].Add(deRivedForm);

                //keep recording time of most recent update to systemGroupId
                ChangedGroupIds.AddOrUpdate(systemGroupId, DateTime.Now, (key, value) => { return DateTime.Now; });
            }
            // The timer restarts on every change but is stopped by each sweep.
            if (SweepTimer.Enabled == false)
            {
                SweepTimer.Start();
            }
        }
       
        public static void UpdateDBWithChangedParams(_SweepType sweepType = _SweepType.APP_SWEEP)
        {
            //always stop timer since any sweep of changed params causes us to not need to check for a while
            SweepTimer.Stop();

            DateTime timeOfSweep = DateTime.Now;

            //for concurrent accesss I need a copy rather than the concurrent structure itself.
            Dictionary<string, Dictionary<string, HashSet<string>>> affectedGroupIds = new Dictionary<string, Dictionary<string, HashSet<string>>>();
            foreach (var groupIdEntry in ChangedGroupIds)
            {
                // Only groups touched since the last sweep began are sent; the inner dictionary is
                // copied, but the HashSets inside are shared.
                if (groupIdEntry.Value >= LastDbUpdateTime)
                {
                    Dictionary<string, HashSet<string>> groupParams = ChangedParameters[groupIdEntry.Key];
                    lock (groupParams)
                    {
                        affectedGroupIds.Add(groupIdEntry.Key, new Dictionary<string, HashSet<string>>(groupParams));
                    }
                }
            }

            if (affectedGroupIds.Count > 0)
            {
                //For App Turn Off  
                if (sweepType != _SweepType.APP_SWEEP_ON_CLOSE)
                {
                    // On close the event runs synchronously so the save finishes before exit;
                    // otherwise it is fired on the thread pool and the clearing below can run
                    // before handlers read the sets.
                    Task.Run(() => { UpdateDB?.Invoke(affectedGroupIds, null); });//ASYC
                }
                else
                {
                    UpdateDB?.Invoke(affectedGroupIds, null); //blocking the main thread
                }
                //we dont need seperate timers for this - if we finish with the updated fine
                foreach (string groupId in affectedGroupIds.Keys)
                {
                    //no updates to systemGroupId have been made since we started updating the database with this group ID
                    DateTime changedGroupIdTime;
                    // Groups changed again after the sweep started keep their entries for the next
                    // sweep.
                    lock (ChangedParameters[groupId])
                    {
                        if (ChangedGroupIds.TryGetValue(groupId, out changedGroupIdTime) &&  changedGroupIdTime < timeOfSweep)
                        {
                            //remove anything no longer changed
                            if (ChangedGroupIds.TryRemove(groupId, out DateTime discard))
                            {
                                ChangedParameters[groupId].Clear();
                            }
                        }
                    }
                }
                LastDbUpdateTime = timeOfSweep;
            }            
        }
    }
}
