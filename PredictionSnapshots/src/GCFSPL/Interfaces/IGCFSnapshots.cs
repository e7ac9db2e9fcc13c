/*
 * Contract for building the GCF snapshot and exposing its planes keyed by plane type.
 */
using Utilities;
using PredictionDTO.GCFThreeJS;
using System.Collections.Generic;

namespace GCFSPL.Interfaces;

public interface IGCFSnapshots
{
    void CreateGCFSnapshot();

    Dictionary<PredictionConstants.PlaneType, IEnumerable<Plane>> Planes { get; set; }
}
