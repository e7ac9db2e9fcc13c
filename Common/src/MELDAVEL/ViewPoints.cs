/*
 * A process-wide store of view outlines, keyed by array id, then view name, then an inner key that
 * maps to a ContainerEdge. Callers register outlines with AddOrUpdate and read them through
 * TryGetValue. Only the outermost map is concurrent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Common.MELDAVEL;

public static class ViewPoints
{
    private static ConcurrentDictionary<string, Dictionary<string, Dictionary<string, ContainerEdge>>>
        ViewPointsCollection { get; set; }
            = new ConcurrentDictionary<string, Dictionary<string, Dictionary<string, ContainerEdge>>>();

    public static bool TryGetValue(string systemGroupArrayId,
        out Dictionary<string, Dictionary<string, ContainerEdge>> viewPoints)
    {
        return ViewPointsCollection.TryGetValue(systemGroupArrayId, out viewPoints);
    }

    public static void AddOrUpdate(string systemGroupArrayId, Dictionary<string, Dictionary<string, ContainerEdge>> viewPoints)
    {
        // The incoming dictionary always replaces whatever was stored; nothing is merged.
        ViewPointsCollection.AddOrUpdate(systemGroupArrayId, viewPoints,
            (g, currentValue) =>
            {
                return viewPoints;
            });
    }

    public static bool TryRemove(string systemGroupArrayId)
    {
        return ViewPointsCollection.TryRemove(systemGroupArrayId, out _);
    }

    /// <summary>
    /// Returns false when the ids are equal or the source is absent.
    /// </summary>
    public static bool CloneViewPointsFromArrayId(string srcArrayId, string toBeClonedIntoArrayId)
    {
        var success = false;
        if (!srcArrayId.Equals(toBeClonedIntoArrayId) &&
            ViewPointsCollection.TryGetValue(srcArrayId, out var srcVPs))
        {
            // Stores the same dictionary instance under the new id. Changing its contents through
            // either id shows under both.
            AddOrUpdate(toBeClonedIntoArrayId, srcVPs);
            success = true;
        }

        return success;
    }

    public static void Clear()
    {
        ViewPointsCollection.Clear();
    }
}
