/*
 * Reads a CAD drawing in two calls: GetUnitsFromDxfDwg creates the native ReadDXF reader and asks
 * it for the drawing units, and GetVenueFromDXF then uses that same reader to load the geometry
 * and copy it into a new GcfNew. SetDataForDxfDwg sets the flags and grouping modes that
 * GetVenueFromDXF reads. Planes get their vertices numbered globally and are filed into groups.
 * When line import is on, lines are merged into one block per group key. Calling GetVenueFromDXF
 * without a reader from GetUnitsFromDxfDwg returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace MechEngLib
{
    /// <summary>
    /// Imports a DXF/DWG (or PDF) drawing into a GcfNew through ReadDXF, the way Skp2Gcf imports
    /// SketchUp files. GetUnitsFromDxfDwg loads the native reader, so it runs before GetVenueFromDXF.
    /// </summary>
    public class Dxf2Gcf
    {
        /// <summary>
        /// Grouping modes and line flags come from SetDataForDxfDwg. They keep their defaults
        /// (lines on, no shared line tag) if it is never called.
        /// </summary>
        private ImportGroupBy _groupPlanes;
        private ImportGroupBy _groupLines;
        private bool bLines = true;
        private bool bTagForLines;
        /// <summary>
        /// Created by each GetUnitsFromDxfDwg call and reused by GetVenueFromDXF and CancelImport,
        /// so the two import calls must run on the same instance.
        /// </summary>
        private ReadDXF FreadDXF;

        public void SetDataForDxfDwg(bool importLines, bool createTagForLines, ImportUnits unitType, ImportGroupBy groupPlanes, ImportGroupBy groupLines)
        {
            bLines = importLines;
            bTagForLines = createTagForLines;
            _groupPlanes = groupPlanes;
            _groupLines = groupLines;
        }

        /// <summary>
        /// Returns the drawing's units as the native reader reports them, or UNKNOWN with an error.
        /// </summary>
        public ImportUnits GetUnitsFromDxfDwg(string filePath, bool isPdf, out string error)
        {
            error = string.Empty;
            FreadDXF = new ReadDXF();
            try
            {
                int resValue = FreadDXF.GetUnitsData(filePath, isPdf ? 1 : 0);
                // -2 is tested first because it would also match the < -1 test below. Any value of
                // -1 or more is cast straight to ImportUnits.
                if (resValue == -2)
                {
                    error = "Error! Problem with DLL";
                    return ImportUnits.UNKNOWN;
                }
                if (resValue < -1)
                {
                    error = "Error! Problem with input file";
                    return ImportUnits.UNKNOWN;
                }
                return (ImportUnits)resValue;
            }
            catch (Exception ex)
            {
                error = "Error reading DXF/DWG file: " + ex.Message;
                return ImportUnits.UNKNOWN;
            }
        }

        /// <summary>
        /// Reads the planes and lines in the given units (scaled to metres). Planes become "p_N" with
        /// one vertex "v_N" per corner; planes and line blocks are grouped by colour ("Group N"),
        /// layer name or all "Untagged", as set by SetDataForDxfDwg.
        /// </summary>
        public bool GetVenueFromDXF(ImportUnits unitType, out GcfNew gcf, out string error)
        {
            error = string.Empty;
            gcf = new GcfNew();
            if (FreadDXF == null)
            {
                error = "ReadDXF object is not initialized. Call GetUnitsFromDxfDwg first.";
                return false;
            }
            // Converts drawing units to metres for LoadDXF. For example, Feet gives 0.3048, so a
            // 10 ft edge loads as 3.048. Every other unit, UNKNOWN included, loads unscaled.
            float scaleUnits = unitType switch
            {
                ImportUnits.Inches => 0.0254f,
                ImportUnits.Feet => 0.3048f,
                ImportUnits.Yards => 0.9144f,
                ImportUnits.Millimeters => 0.001f,
                ImportUnits.Centimeters => 0.01f,
                _ => 1.0f
            };
            try
            {
                if (!FreadDXF.LoadDXF(scaleUnits, bLines, ref error))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                error = "Error processing DXF/DWG file: " + ex.Message;
                return false;
            }

            var colors = new List<(byte, byte, byte)>();
            // Vertex ids run across all planes. If plane p_1 has 4 corners (v_1..v_4), firstId for
            // p_2 is 5, so its local corner index 0 becomes v_5.
            int vertexId = 1;
            for (int i = 0; i < FreadDXF.NumberOfPlanes; i++)
            {
                PlaneODA planeOda = FreadDXF.planes[i];
                int firstId = vertexId;
                var plane = new Plane_Solrozo
                {
                    Id = "p_" + (i + 1),
                    VenueDrawingId = string.Empty,
                    Corners = planeOda.Corners,
                    loops = planeOda.loops,
                    Corner_Ids = planeOda.Corner_Ids.Select(eachId => eachId + firstId).ToList(),
                    Triangulated_Corner_Ids = planeOda.Triangulated_Corner_Ids.Select(eachId => eachId + firstId).ToList()
                };
                foreach (var corner in planeOda.Corners)
                {
                    gcf.Vertices.Add(new Vertex { Id = "v_" + vertexId++, Xyz = corner });
                }
                FreadDXF.GetNormal(planeOda.Corners, out List<double> normal, out double d);
                plane.Normal = normal;
                plane.D = d;
                gcf.Planes.Add(plane);
                // The shared colour list numbers plane groups by first-seen colour across all
                // planes.
                AddToGroup(gcf, GetGroupKey(_groupPlanes, colors, planeOda.R, planeOda.G, planeOda.B, planeOda.Layer), plane.Id);
            }

            if (bLines)
            {
                // Lines number their colours in their own list, so a line key such as "Group 1"
                // can name the same Groups entry as a plane group of a different colour.
                var lineColors = new List<(byte, byte, byte)>();
                for (int i = 0; i < FreadDXF.NumberOfLines; i++)
                {
                    LineODA line = FreadDXF.lines[i];
                    // With the shared-tag option on, every line goes into the single "Untagged"
                    // block and the line grouping mode is ignored.
                    string key = bTagForLines ? "Untagged" : GetGroupKey(_groupLines, lineColors, line.R, line.G, line.B, line.Layer);
                    if (!gcf.Blocks.ContainsKey(key))
                    {
                        gcf.Blocks.Add(key, new BlockOfLines { TagName = key });
                    }
                    // Point coordinates are appended flat, so each block accumulates the points of
                    // all its lines in order.
                    gcf.Blocks[key].Points.AddRange(line.PointXYZ);
                    // Passing null only makes sure the group key exists; no id is added for lines.
                    AddToGroup(gcf, key, null);
                }
            }
            return true;
        }

        public void CancelImport()
        {
            // Does nothing if GetUnitsFromDxfDwg has not yet created a reader.
            FreadDXF?.CancelImport();
        }

        /// <summary>
        /// Colours are numbered in order of first appearance. For example, red, blue, red gives
        /// "Group 1", "Group 2", "Group 1". A null layer gives an empty key, and any mode other
        /// than LayerName or PlaneColor gives "Untagged".
        /// </summary>
        private static string GetGroupKey(ImportGroupBy groupBy, List<(byte, byte, byte)> colors, byte r, byte g, byte b, string layer)
        {
            if (groupBy == ImportGroupBy.LayerName)
            {
                return layer ?? "";
            }
            if (groupBy != ImportGroupBy.PlaneColor)
            {
                return "Untagged";
            }
            if (!colors.Contains((r, g, b)))
            {
                colors.Add((r, g, b));
            }
            return "Group " + (colors.IndexOf((r, g, b)) + 1);
        }

        private static void AddToGroup(GcfNew gcf, string key, string planeId)
        {
            if (!gcf.Groups.ContainsKey(key))
            {
                gcf.Groups.Add(key, new List<string>());
            }
            if (planeId != null)
            {
                gcf.Groups[key].Add(planeId);
            }
        }
    }
}
