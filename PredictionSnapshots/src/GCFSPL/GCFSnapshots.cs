/*
 * Loads ThreeJS data for the acoustic GCF snapshot from venue data access, has the formatter build
 * planes grouped by plane type, and stores them in Planes, which stays empty until
 * CreateGCFSnapshot runs.
 */
using GCFSPL.Interfaces;
using PredictionAdapter;
using PredictionDTO.GCFThreeJS;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Venue;
using System;
using System.Collections.Generic;

namespace GCFSPL;

public class GCFSnapshots : IGCFSnapshots
{
    private readonly IVSVenueDataAccess _venueData;
    private readonly IGcfFormatter _gcfFormatter;

    public Dictionary<PredictionConstants.PlaneType, IEnumerable<Plane>> Planes { get; set; } = new ();
    public GCFSnapshots(IVSVenueDataAccess venueData, IGcfFormatter gcfFormatter)
    {
        _venueData = venueData;
        _gcfFormatter = gcfFormatter;
    }

    public void CreateGCFSnapshot()
    {
        // On any exception the error is logged and Planes keeps its previous value, because it is
        // assigned only after both calls succeed.
        try
        {
            ThreeJsForAcosuticGcfSnapshot data = _venueData.GetThreeJsDataForAcosuticGcfSnapshot();
            Planes = _gcfFormatter.GetGCFPlanes(data);
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }
    }

}
