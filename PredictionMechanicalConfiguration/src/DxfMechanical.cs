/*
 * Imports a DXF or DWG venue drawing through one Dxf2Gcf instance that lives as long as this
 * object, so GetGcf's options and CancelImport act on the same importer. The importer's result is
 * then converted into the application's Gcf.
 */
using System.Diagnostics;
using MechEngLib;
using PredictionDTO.GCFThreeJS;
using Utilities;

namespace PredictionMechanicalConfiguration;

public class DxfMechanical : IDxfMechanical
{
    private readonly Dxf2Gcf dxf2Gcf;

    public DxfMechanical()
    {
        dxf2Gcf = new Dxf2Gcf();
    }

    /// <summary>
    /// Sets the import options, then times the import and logs the time in milliseconds. The result
    /// is converted only on success. On failure gcf is an empty Gcf and error holds what the
    /// importer returned.
    /// </summary>
    public bool GetGcf(int unitType, int planesGroupBy, int linesGroupBy, bool importLines, bool createTagForLines, out Gcf gcf,
        out string error)
    {
        dxf2Gcf.SetDataForDxfDwg(importLines, createTagForLines, (ImportUnits)unitType,
            (ImportGroupBy)planesGroupBy, (ImportGroupBy)linesGroupBy);
        var total = new Stopwatch();
        total.Start();

        var isSuccess = dxf2Gcf.GetVenueFromDXF((ImportUnits)unitType, out var meGcf, out error);
        total.Stop();
        PredictionLogger.Information(
            "*** Total time taken in ME for Import Dxf is: " + total.Elapsed.TotalMilliseconds);

        gcf = new Gcf();
        if (isSuccess)
        {
            GcfUtility.ConvertMEGcfToSolrozoGcf(gcf, meGcf);
        }

        return isSuccess;
    }

    /// <summary>
    /// Returns the file's units as an int in the same numbering that GetGcf casts back to
    /// ImportUnits.
    /// </summary>
    public int GetUnitFromFile(string filePath, bool isPdf, out string error)
    {
        var isInches = dxf2Gcf.GetUnitsFromDxfDwg(filePath, isPdf, out error);
        return (int)isInches;
    }

    public void CancelImport()
    {
        dxf2Gcf.CancelImport();
    }
}
