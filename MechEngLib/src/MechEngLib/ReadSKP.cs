/*
 * Loads a native SKP reader library from beside this assembly, binds its exports to delegates and
 * turns the faces and edges it reports into a GcfNew: scaled vertices, planes with global corner
 * ids and normals, plane groups, and line blocks. GetUnitsData must run first, because it loads
 * the library, binds the delegates and is the only call that passes the file name to the native
 * side. GetVenueFromSKP then calls LoadSKP to read the face and line counts. It walks every face
 * and then every line, sorts them into color or layer buckets, builds Groups and Blocks and
 * releases the library. libHandle, the bound delegates and the counts are instance state shared by
 * these calls, and Dispose releases the library if it is still loaded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using Utilities;

namespace MechEngLib
{
    /// <summary>
    /// Holds at most one loaded native library in libHandle; every delegate field below is bound
    /// from it and points into that library only while it stays loaded.
    /// </summary>
    public class ReadSKP : IDisposable
    {
        private IntPtr libHandle = IntPtr.Zero;

        /// <summary>
        /// Counts read by LoadSKP; NumberOfPlanes and NumberOfLines bound the face and line loops
        /// in GetVenueFromSKP.
        /// </summary>
        private int NstatFaces;
        private int NumberOfLayers;
        private int NumberOfPlanes;
        private int NumberOfLines;

        /// <summary>
        /// Signatures of the native exports. Array arguments are buffers the caller allocates and
        /// the native side fills with no length argument, so the counts returned by the number and
        /// params calls must be read first and used to size them.
        /// </summary>
        public delegate int pGetSKP();
        public delegate int pGetUnits(byte[] FileName, int nLen);
        public delegate int pGetLayersNumberSKP();
        public delegate void pGetLayerDataSKP(int Nl, byte[] Colors, out int bVis, out int nLen);
        public delegate void pGetLayerNameSKP(int Nl, byte[] Layer);
        public delegate int pGetPlanesNumberSKP();
        public delegate void pGetPlaneParamsSKP(int Nl, out int Nids, out int NcornsIds, out int NtrcIds, out int Nloops, out int Nlayer, byte[] Colors);
        public delegate void pGetPlaneDataSKP(int Npl, int[] Ids, int[] TrcIds, int[] Loops, byte[] Layer);
        public delegate void pGetPlaneCornerSKP(int Npl, int Nid, double[] Corners);
        public delegate int pGetLinesNumberSKP();
        public delegate void pGetLineDataSKP(int Nl, double[] Point1, double[] Point2, out int Nlayer, byte[] Colors);
        public delegate void pGetLineLayerSKP(int Nl, byte[] Layer);
        public delegate int pGetStatFaces();

        /// <summary>
        /// Null until GetExportedFuncsSKP binds them and set back to null by FreeLibrary; calling
        /// one while it is null throws NullReferenceException.
        /// </summary>
        public pGetSKP GetSKP;
        public pGetUnits GetUnits;
        public pGetLayersNumberSKP GetLayersNumberSKP;
        public pGetLayerDataSKP GetLayerDataSKP;
        public pGetLayerNameSKP GetLayerNameSKP;
        public pGetPlanesNumberSKP GetPlanesNumberSKP;
        public pGetPlaneParamsSKP GetPlaneParamsSKP;
        public pGetPlaneDataSKP GetPlaneDataSKP;
        public pGetPlaneCornerSKP GetPlaneCornerSKP;
        public pGetLinesNumberSKP GetLinesNumberSKP;
        public pGetLineDataSKP GetLineDataSKP;
        public pGetLineLayerSKP GetLineLayerSKP;
        public pGetStatFaces GetStatFaces;

        private bool disposed = false;

        /// <summary>
        /// Fills planesToDisplay in three steps: faces become planes and vertices, faces and then
        /// lines are sorted into color or layer buckets, and the buckets become Groups and Blocks.
        /// It needs GetUnitsData to have loaded the library and releases it on success, so another
        /// import on this instance needs GetUnitsData again. It returns false with a message when
        /// the file has neither faces nor lines; exceptions thrown after loading are not caught
        /// here.
        /// </summary>
        public bool GetVenueFromSKP(float ScaleUnits, ImportGroupBy _groupPlanes, ImportGroupBy _groupLines, bool bLines, bool bTagForLines, ref GcfNew planesToDisplay, ref string errorIfImportFailed)
        {
            errorIfImportFailed = string.Empty;
            // planesToDisplay is replaced at once, so the caller's object is discarded even when
            // the import then fails.
            planesToDisplay = new GcfNew();

            // Load SKP file
            try
            {
                if (!LoadSKP(ScaleUnits, bLines, ref errorIfImportFailed))
                {
                    return false;
                }

                // Validate that we have objects
                if (NumberOfPlanes == 0 && NumberOfLines == 0)
                {
                    errorIfImportFailed = "This SKP file does not contain 3D objects.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorIfImportFailed = "Error processing SKP file: " + ex.Message;
                // The library is released on exceptions here; the false returns above leave it
                // loaded until Dispose.
                FreeLibrary();
                return false;
            }

            // ===== PROCESS PLANES =====
            planesToDisplay.Planes = new List<Plane_Solrozo>();
            // One entry per native face index, null for skipped faces; it holds the color and
            // layer used only for grouping.
            List<Plane_Data> Planes = new List<Plane_Data> { };

            // cPln numbers plane ids from 1 and advances before the skip check, so face i always
            // gets p_{i+1}: with face 0 skipped, face 1 becomes p_2. idx is the next global vertex
            // number (v_1 onward) and runs across all faces.
            int cPln = 1;
            int cVert = 1;
            int indStart = 0;
            int idx = 1;

            // One buffer is reused for every face; its RGB is copied into planHead before the next
            // GetPlaneParamsSKP call overwrites it.
            byte[] colors = new byte[3];
            for (int i = 0; i < NumberOfPlanes; i++)
            {
                Plane_Solrozo planGeo = new Plane_Solrozo();

                Plane_Data planHead = new Plane_Data();
                planGeo.Id = "p_" + cPln.ToString();
                cPln += 1;

                int Nids, NcornIds, NtrcIds, Nloops, Nlayer;
                // Returns the sizes of the Ids, corner, TrcIds, Loops and layer name buffers for
                // this face, and writes the face's RGB into colors.
                GetPlaneParamsSKP(i, out Nids, out NcornIds, out NtrcIds, out Nloops, out Nlayer, colors);

                // Faces with fewer than three corners, or with negative sizes, cannot form a plane
                // or size the arrays below, so they are dropped. They get a null Plane_Data entry,
                // which keeps Planes aligned with the native index.
                if (Nids < 3 || NcornIds < 3 || NtrcIds < 0 || Nloops < 0 || Nlayer < 0)
                {
                    indStart += 1;
                    Planes.Add(null);
                    continue;
                }

                planGeo.ACE_Norm_Dir = 0;
                planGeo.UI_Norm_dir = 0;
                planGeo.IsAudience = 0;
                planGeo.IsMapped = 0;
                planGeo.IsVirtual = 0;                
                planGeo.VenueDrawingId = string.Empty;

                // Sized exactly from GetPlaneParamsSKP, since GetPlaneDataSKP writes into these
                // buffers without a length.
                int[] Ids = new int[Nids];
                int[] TrcIds = new int[NtrcIds];
                int[] Loops = new int[Nloops];
                byte[] layerName = new byte[Nlayer];

                GetPlaneDataSKP(i, Ids, TrcIds, Loops, layerName);

                planGeo.Corner_Ids = new List<long> { };
                planGeo.Triangulated_Corner_Ids = new List<long> { };
                // Native corner ids are offset by idx, the number the first vertex of this face
                // will get: with idx 4 and Ids 0,1,2 the ids become 4,5,6, which match v_4, v_5,
                // v_6 if native ids start at 0.
                for (int j = 0; j < Nids; j++)
                {
                    planGeo.Corner_Ids.Add(Ids[j] + idx);
                }

                Point3d[] pnts = new Point3d[NcornIds];

                // Loops is kept only when its first entry is positive; otherwise the face is read
                // as one ring of corners.
                if (Nloops > 0 && Loops[0] > 0)
                {
                    planGeo.loops = new List<long>();
                    for (int j = 0; j < Nloops; j++)
                    {
                        planGeo.loops.Add(Loops[j]);
                    }
                }

                // For a single ring, corners are fetched last to first (NcornIds-1 down to 0),
                // which reverses the native winding order. Each one is scaled and appended both to
                // the plane's Corners and as a new global Vertex, so Corners and Vertices stay in
                // step.
                if (planGeo.loops == null)
                {
                    for (int j = 0; j < NcornIds; j++)
                    {
                        double[] coord = new double[3];
                        GetPlaneCornerSKP(i, NcornIds - j - 1, coord);

                        List<double> points = new List<double> { };

                        // ScaleUnits converts native coordinates to the target unit: in inches a
                        // value of 100 becomes 100 × 0.0254 = 2.54.
                        points.Add(coord[0] * ScaleUnits);
                        points.Add(coord[1] * ScaleUnits);
                        points.Add(coord[2] * ScaleUnits);

                        planGeo.Corners.Add(points);

                        pnts[j] = new Point3d();
                        pnts[j].X = points[0];
                        pnts[j].Y = points[1];
                        pnts[j].Z = points[2];

                        Vertex vrt = new Vertex();
                        vrt.Id = "v_" + idx.ToString();
                        idx += 1;

                        vrt.Xyz.Add(points[0]);
                        vrt.Xyz.Add(points[1]);
                        vrt.Xyz.Add(points[2]);

                        planesToDisplay.Vertices.Add(vrt);

                        cVert += 1;
                    }
                }
                else
                {
                    // Loop entries act as cumulative end positions. With loops [4, 8] and 8
                    // corners, pass 0 reads corners 3..0, pass 1 reads 7..4, and pass 2 starts at
                    // 8 and reads nothing. With loops [4], pass 1 ends at Corner_Ids.Count-1 and
                    // reads the rest, 7..4.
                    int indSt = 0;
                    int indEnd = (int)planGeo.loops[0] - 1;

                    // The extra pass at j == loops.Count picks up any corners after the last loop
                    // entry.
                    for (int j = 0; j <= planGeo.loops.Count; j++)
                    {
                        // Clamping keeps the range inside the corner buffer when a loop entry or
                        // Corner_Ids.Count exceeds NcornIds; an empty range skips the pass.
                        indSt = Math.Max(indSt, 0);
                        indEnd = Math.Min(indEnd, NcornIds - 1);

                        for (int k = indSt; k <= indEnd; k++)
                        {
                            double[] coord = new double[3];
                            // indEnd - k + indSt walks each loop last to first, so every loop is
                            // reversed in place while the loops keep their order.
                            GetPlaneCornerSKP(i, indEnd - k + indSt, coord);

                            List<double> points = new List<double> { };

                            points.Add(coord[0] * ScaleUnits);
                            points.Add(coord[1] * ScaleUnits);
                            points.Add(coord[2] * ScaleUnits);

                            planGeo.Corners.Add(points);

                            pnts[k] = new Point3d();
                            pnts[k].X = points[0];
                            pnts[k].Y = points[1];
                            pnts[k].Z = points[2];

                            Vertex vrt = new Vertex();
                            vrt.Id = "v_" + idx.ToString();
                            idx += 1;

                            vrt.Xyz.Add(points[0]);
                            vrt.Xyz.Add(points[1]);
                            vrt.Xyz.Add(points[2]);

                            planesToDisplay.Vertices.Add(vrt);

                            cVert += 1;
                        }

                        indSt = indEnd + 1;

                        if (j < planGeo.loops.Count)
                        {
                            if (j == (planGeo.loops.Count - 1))
                            {
                                indEnd = planGeo.Corner_Ids.Count - 1;
                            }
                            else
                            {
                                indEnd = (int)planGeo.loops[j + 1] - 1;
                            }
                        }
                    }
                }

                // Calculate normal
                GetNormal(planGeo.Corners, out List<double> norm, out double D);

                // GetNormal works on the stored, reversed corners. If no consecutive triple of
                // them spans a plane, the values stored here are NaN.
                planGeo.Normal.Add(norm[0]);
                planGeo.Normal.Add(norm[1]);
                planGeo.Normal.Add(norm[2]);
                // D satisfies Normal·p = D for every point p on the plane; see GetNormal.
                planGeo.D = D;

                planesToDisplay.Planes.Add(planGeo);

                // Save color and layer data
                planHead.Color.nR = colors[0];
                planHead.Color.nG = colors[1];
                planHead.Color.nB = colors[2];

                // The full Nlayer bytes are decoded as UTF-8. This string is the layer grouping
                // key, so two faces share a layer group only when the decoded names are equal.
                planHead.LayerName = Encoding.UTF8.GetString(layerName);

                Planes.Add(planHead);
            }

            // ===== PROCESS LINES =====
            List<LineODA> LinesOda = new List<LineODA> { };

            // ===== GROUP PLANES BY COLOR, LAYER, OR NONE =====
            bool groupByPlaneColor = _groupPlanes == ImportGroupBy.PlaneColor;
            bool groupByPlaneLayer = _groupPlanes == ImportGroupBy.LayerName;
            bool groupByLineColor = _groupLines == ImportGroupBy.PlaneColor;
            bool groupByLineLayer = _groupLines == ImportGroupBy.LayerName;

            // block[j] lists 1-based plane numbers for the j-th distinct color or layer, and
            // Colors or Layers holds that key at the same index in first-seen order. blockLines,
            // ColorsLines and LayersLines do the same for lines.
            List<List<int>> block = new List<List<int>>();
            List<PLANECOLOR> Colors = new List<PLANECOLOR>();
            List<string> Layers = new List<string>();
            
            List<List<int>> blockLines = new List<List<int>>();
            List<string> LayersLines = new List<string>();
            List<PLANECOLOR> ColorsLines = new List<PLANECOLOR>();

            // Group planes
            for (int i = 0; i < NumberOfPlanes; i++)
            {
                // Skipped faces are left out of every group.
                if (Planes[i] == null)
                {
                    continue;
                }

                if (groupByPlaneColor)
                {
                    // Planes[i] matches the i+1 plane number, since skipped faces hold a null
                    // entry.
                    PLANECOLOR planeColor = Planes[i].Color;

                    // Contains and IndexOf use PLANECOLOR's equality. Faces colored red, blue, red
                    // give block [[1,3],[2]] and Colors [red, blue].
                    if (Colors.Contains(planeColor))
                    {
                        int j = Colors.IndexOf(planeColor);
                        block[j].Add(i + 1);
                    }
                    else
                    {
                        List<int> b = new List<int> { i + 1 };
                        block.Add(b);
                        Colors.Add(planeColor);
                    }
                }
                else if (groupByPlaneLayer)
                {
                    string layerName = Planes[i].LayerName;

                    if (Layers.Contains(layerName))
                    {
                        int j = Layers.IndexOf(layerName);
                        block[j].Add(i + 1);
                    }
                    else
                    {
                        List<int> b = new List<int> { i + 1 };
                        block.Add(b);
                        Layers.Add(layerName);
                    }
                }
            }

            // Process lines
            int ind = 0;

            // Check if there are actually lines to process
            if (NumberOfLines == 0)
            {
                // With no lines, clearing bLines keeps the block step below from adding an empty
                // Untagged line block.
                bLines = false; // Disable line processing if no lines found
            }

            if (bLines)
            {
                LinesOda.Clear();

                // Lines that are not sorted by color or layer collect their 1-based numbers in one
                // extra list, appended to block after the plane groups at index ind.
                if (bTagForLines || (!groupByLineColor && !groupByLineLayer))
                {
                    block.Add(new List<int>());
                    ind = block.Count - 1;
                }

                // These buffers are reused for every line, and their values are copied into llOda
                // before the next call.
                double[] Pnt1 = new double[3];
                double[] Pnt2 = new double[3];
                byte[] Colrs = new byte[3];

                for (int i = 0; i < NumberOfLines; i++)
                {
                    int Nlayer;
                    // GetLineDataSKP comes first because its Nlayer output sizes the buffer
                    // GetLineLayerSKP fills; a negative Nlayer gives an empty layer name.
                    GetLineDataSKP(i, Pnt1, Pnt2, out Nlayer, Colrs);

                    byte[] layName = new byte[Math.Max(Nlayer, 0)];
                    GetLineLayerSKP(i, layName);

                    string Layer = Encoding.UTF8.GetString(layName);

                    LineODA llOda = new LineODA();
                    llOda.PointXYZ = new List<double> { };

                    llOda.PointXYZ.Add(Pnt1[0] * ScaleUnits);
                    llOda.PointXYZ.Add(Pnt1[1] * ScaleUnits);
                    llOda.PointXYZ.Add(Pnt1[2] * ScaleUnits);
                    llOda.PointXYZ.Add(Pnt2[0] * ScaleUnits);
                    llOda.PointXYZ.Add(Pnt2[1] * ScaleUnits);
                    llOda.PointXYZ.Add(Pnt2[2] * ScaleUnits);

                    llOda.R = Colrs[0];
                    llOda.G = Colrs[1];
                    llOda.B = Colrs[2];
                    llOda.Layer = Layer;

                    // LinesOda keeps native order, so 1-based line number n is LinesOda[n-1] when
                    // blocks are built below.
                    LinesOda.Add(llOda);                                      

                    // bTagForLines takes precedence over both line grouping modes.
                    if (bTagForLines)
                    {
                        block[ind].Add(i + 1);
                    }
                    else if (groupByLineColor)
                    {
                        PLANECOLOR planeColor;
                        planeColor = new PLANECOLOR();
                        planeColor.nR = Colrs[0];
                        planeColor.nG = Colrs[1];
                        planeColor.nB = Colrs[2];

                        if (ColorsLines.Contains(planeColor))
                        {
                            int j = ColorsLines.IndexOf(planeColor);
                            blockLines[j].Add(i + 1);
                        }
                        else
                        {
                            List<int> b = new List<int> { i + 1 };
                            blockLines.Add(b);
                            ColorsLines.Add(planeColor);
                        }
                    }
                    else if (groupByLineLayer)
                    {
                        if (LayersLines.Contains(Layer))
                        {
                            int j = LayersLines.IndexOf(Layer);
                            blockLines[j].Add(i + 1);
                        }
                        else
                        {
                            List<int> b = new List<int> { i + 1 };
                            blockLines.Add(b);
                            LayersLines.Add(Layer);
                        }
                    }
                    else
                    {
                        block[ind].Add(i + 1);
                    }
                }
            }

            // ===== CREATE GROUPS =====
            planesToDisplay.Groups = new Dictionary<string, List<string>>();

            // Color groups get keys Group 1, Group 2, … in first-seen order, and layer groups are
            // keyed by the layer name. Without grouping, every built plane goes under Untagged.
            // Ids are rebuilt as p_ plus the 1-based number, matching the ids assigned in the face
            // loop.
            if (groupByPlaneColor)
            {
                int n = Colors.Count;
                for (int i = 0; i < n; i++)
                {
                    string key = $"Group {i + 1}";
                    int numPlanes = block[i].Count;
                    List<string> planeIds = new List<string>();

                    for (int j = 0; j < numPlanes; j++)
                    {
                        planeIds.Add("p_" + block[i][j]);
                    }

                    PLANECOLOR color = Colors[i];
                    planesToDisplay.Groups.Add(key, planeIds);
                }
            }
            else if (groupByPlaneLayer)
            {
                int n = Layers.Count;
                for (int i = 0; i < n; i++)
                {
                    string key = Layers[i] ?? "";
                    int numPlanes = block[i].Count;
                    List<string> planeIds = new List<string>();

                    for (int j = 0; j < numPlanes; j++)
                    {
                        planeIds.Add("p_" + block[i][j]);
                    }

                    planesToDisplay.Groups.Add(key, planeIds);
                }
            }
            else
            {
                List<string> planeIds = new List<string>();
                for(int i = 0; i < planesToDisplay.Planes.Count;i++)
                {
                    planeIds.Add(planesToDisplay.Planes[i].Id);
                }

                planesToDisplay.Groups.Add("Untagged", planeIds);
            }

            if (bLines)
            {
                // Line blocks use the same key scheme. A key already in Groups, such as Group 1
                // from plane color grouping or Untagged from ungrouped planes, is not added again,
                // which avoids the exception Dictionary.Add throws on a duplicate key. Line keys
                // get an empty id list in Groups, while their coordinates go to Blocks.
                if (groupByLineColor && !bTagForLines)
                {
                    int n = ColorsLines.Count;
                    for (int i = 0; i < n; i++)
                    {
                        string key = $"Group {i + 1}";
                        PLANECOLOR color = ColorsLines[i];
                        List<string> planeIds = new List<string>();

                        // ColorsLines holds each color once, so IndexOf returns j == i here.
                        if (ColorsLines.Contains(color))
                        {
                            int j = ColorsLines.IndexOf(color);
                            int numPlanes = blockLines[j].Count;

                            List<double> lineCoord = new List<double>();

                            for (int k = 0; k < numPlanes; k++)
                            {
                                // Each line adds six values, start point then end point, so a
                                // block of n lines holds 6n coordinates.
                                LineODA line = LinesOda[blockLines[j][k] - 1];

                                lineCoord.AddRange(line.PointXYZ);
                            }

                            BlockOfLines lcKey = new BlockOfLines();
                            lcKey.TagName = key;
                            lcKey.Points = lineCoord;

                            planesToDisplay.Blocks.Add(key, lcKey);

                            if (!planesToDisplay.Groups.ContainsKey(key))
                            {
                                planesToDisplay.Groups.Add(key, planeIds);
                            }
                        }
                    }
                }
                else if (groupByLineLayer && !bTagForLines)
                {
                    int n = LayersLines.Count;
                    for (int i = 0; i < n; i++)
                    {
                        // When a plane layer group has the same name, Groups keeps the plane ids
                        // and this line layer appears only in Blocks.
                        string key = LayersLines[i] ?? "";
                        List<string> planeIds = new List<string>();

                        if (LayersLines.Contains(key))
                        {
                            int j = LayersLines.IndexOf(key);
                            int numPlanes = blockLines[j].Count;

                            List<double> lineCoord = new List<double>();

                            for (int k = 0; k < numPlanes; k++)
                            {
                                LineODA line = LinesOda[blockLines[j][k] - 1];

                                lineCoord.AddRange(line.PointXYZ);
                            }

                            BlockOfLines lcKey = new BlockOfLines();
                            lcKey.TagName = key;
                            lcKey.Points = lineCoord;

                            planesToDisplay.Blocks.Add(key, lcKey);

                            if (!planesToDisplay.Groups.ContainsKey(key))
                            {
                                planesToDisplay.Groups.Add(key, planeIds);
                            }
                        }
                    }
                }
                else
                {
                    // With bTagForLines or without line grouping, all lines go into one Untagged
                    // block in native order.
                    List<double> lineCoord = new List<double>();
                    foreach (LineODA line in LinesOda)
                    {
                        lineCoord.AddRange(line.PointXYZ);
                    }

                    BlockOfLines lcKey = new BlockOfLines();
                    lcKey.TagName = "Untagged";
                    lcKey.Points = lineCoord;

                    List<string> planeIds = new List<string>();

                    if (!planesToDisplay.Groups.ContainsKey("Untagged"))
                    {
                        planesToDisplay.Groups.Add("Untagged", planeIds);
                    }

                    planesToDisplay.Blocks.Add("Untagged", lcKey);
                }
            }

            // Releasing the library nulls the delegates, so this instance needs GetUnitsData again
            // before another import.
            FreeLibrary();
            return true;
        }

        /// <summary>
        /// Asks the native side to read the file, where a nonzero GetSKP result means failure, and
        /// then reads the four counts. Any exception becomes false, including the
        /// NullReferenceException thrown when the delegates were never bound.
        /// </summary>
        public bool LoadSKP(float ScaleUnits, bool bLines, ref string ifConversionFailed)
        {
            // Load SKP file
            try
            {
                int ERROR = GetSKP();
                if (ERROR != 0)
                {
                    return false;
                }

                NstatFaces = GetStatFaces();
                NumberOfLayers = GetLayersNumberSKP();
                NumberOfPlanes = GetPlanesNumberSKP();
                NumberOfLines = GetLinesNumberSKP();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the native library, binds its exports and passes the file name to GetUnits. It
        /// returns -2 when the library or an export is missing, -3 when GetUnits throws, and 0
        /// otherwise, releasing the library in both failure cases. Exceptions from
        /// NativeLibrary.Load are not caught here.
        /// </summary>
        public int GetUnitsData(string FileName)
        {
            // Convertir string a byte array UTF-8
            int bytesCount = Encoding.UTF8.GetByteCount(FileName);
            // The buffer has one extra byte for a terminating zero, while nLen gets the count
            // without it: "abc" gives a 4-byte buffer and nLen 3.
            byte[] bytes = new byte[bytesCount + 1];
            Encoding.UTF8.GetBytes(FileName, 0, FileName.Length, bytes, 0);
            bytes[bytesCount] = 0; // null terminator para C++

            // Determinar el nombre de la librería según la plataforma
            string libName = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? "ReadingSKP.dll"
                : "libReadingSKP.dylib";

            // Windows loads ReadingSKP.dll and every other OS loads libReadingSKP.dylib, in both
            // cases from the directory of the executing assembly.
            string libPath = Path.Combine(
                Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                libName);

            libHandle = NativeLibrary.Load(libPath);
            if (libHandle == IntPtr.Zero)
            {
                return -2;
            }

            if (!GetExportedFuncsSKP(libHandle))
            {
                NativeLibrary.Free(libHandle);
                libHandle = IntPtr.Zero;
                return -2;
            }

            try
            {
                GetUnits(bytes, bytesCount);
            }
            catch (Exception)
            {
                NativeLibrary.Free(libHandle);
                libHandle = IntPtr.Zero;
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Binds each export by name in turn and returns false at the first one that is missing,
        /// with the earlier delegates already set. A bound delegate calls into the library only
        /// while it stays loaded.
        /// </summary>
        private bool GetExportedFuncsSKP(IntPtr hdll)
        {
            IntPtr funcPtr = NativeLibrary.GetExport(hdll, "GetUnits");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetUnits = (pGetUnits)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetUnits));

            funcPtr = NativeLibrary.GetExport(hdll, "GetSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetSKP = (pGetSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetLayersNumberSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetLayersNumberSKP = (pGetLayersNumberSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetLayersNumberSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetLayerDataSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetLayerDataSKP = (pGetLayerDataSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetLayerDataSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetLayerNameSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetLayerNameSKP = (pGetLayerNameSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetLayerNameSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetPlanesNumberSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetPlanesNumberSKP = (pGetPlanesNumberSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetPlanesNumberSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetPlaneParamsSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetPlaneParamsSKP = (pGetPlaneParamsSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetPlaneParamsSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetPlaneDataSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetPlaneDataSKP = (pGetPlaneDataSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetPlaneDataSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetPlaneCornerSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetPlaneCornerSKP = (pGetPlaneCornerSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetPlaneCornerSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetLinesNumberSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetLinesNumberSKP = (pGetLinesNumberSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetLinesNumberSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetLineDataSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetLineDataSKP = (pGetLineDataSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetLineDataSKP));
                        
            funcPtr = NativeLibrary.GetExport(hdll, "GetLineLayerSKP");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetLineLayerSKP = (pGetLineLayerSKP)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetLineLayerSKP));

            funcPtr = NativeLibrary.GetExport(hdll, "GetStatFaces");
            if (funcPtr == IntPtr.Zero) { return false; }
            GetStatFaces = (pGetStatFaces)Marshal.GetDelegateForFunctionPointer(funcPtr, typeof(pGetStatFaces));

            return true;
        }

        /// <summary>
        /// Builds the plane through the first three points with System.Numerics, which works in
        /// float, so coordinates keep only about seven significant digits. Numerics.Plane satisfies
        /// Normal·p + D = 0, and negating D gives Normal·p = D: for the plane z = 2 with normal
        /// (0,0,1), D is 2. The normal is the normalized cross product of two edges, so collinear
        /// or repeated points give NaN.
        /// </summary>
        public bool GetNormal(List<List<double>> Pnts, out List<double> Normal, out double D)
        {
            System.Numerics.Plane newPlane = System.Numerics.Plane.CreateFromVertices
            (
                new System.Numerics.Vector3((float)Pnts[0][0], (float)Pnts[0][1], (float)Pnts[0][2]),
                new System.Numerics.Vector3((float)Pnts[1][0], (float)Pnts[1][1], (float)Pnts[1][2]),
                new System.Numerics.Vector3((float)Pnts[2][0], (float)Pnts[2][1], (float)Pnts[2][2])
            );

            Normal = new List<double>();
            Normal.Add(newPlane.Normal.X);
            Normal.Add(newPlane.Normal.Y);
            Normal.Add(newPlane.Normal.Z);

            D = -newPlane.D;

            // The fallback tries consecutive triples (1,2,3), (2,3,4), … and returns true at the
            // first one with no NaN. With three or fewer points, or no valid triple, it returns
            // false and leaves the last NaN result in Normal and D.
            if (Double.IsNaN(newPlane.D) || Double.IsNaN(newPlane.Normal.X) || Double.IsNaN(newPlane.Normal.Y) || Double.IsNaN(newPlane.Normal.Z))
            {
                if (Pnts.Count > 3)
                {
                    for (int n = 3; n < Pnts.Count; n++)
                    {
                        newPlane = System.Numerics.Plane.CreateFromVertices
                        (
                            new System.Numerics.Vector3((float)Pnts[n - 2][0], (float)Pnts[n - 2][1], (float)Pnts[n - 2][2]),
                            new System.Numerics.Vector3((float)Pnts[n - 1][0], (float)Pnts[n - 1][1], (float)Pnts[n - 1][2]),
                            new System.Numerics.Vector3((float)Pnts[n][0], (float)Pnts[n][1], (float)Pnts[n][2])
                        );

                        Normal = new List<double>();
                        Normal.Add(newPlane.Normal.X);
                        Normal.Add(newPlane.Normal.Y);
                        Normal.Add(newPlane.Normal.Z);

                        D = -newPlane.D;

                        if (!Double.IsNaN(newPlane.D) && !Double.IsNaN(newPlane.Normal.X) && !Double.IsNaN(newPlane.Normal.Y) && !Double.IsNaN(newPlane.Normal.Z))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the delegates before freeing, so none is left pointing into the unloaded library.
        /// It does nothing when no library is loaded, so it can be called more than once.
        /// </summary>
        private void FreeLibrary()
        {
            if (libHandle != IntPtr.Zero)
            {
                GetUnits = null;
                GetSKP = null;
                GetLayersNumberSKP = null;
                GetLayerDataSKP = null;
                GetLayerNameSKP = null;
                GetPlanesNumberSKP = null;
                GetPlaneParamsSKP = null;
                GetPlaneDataSKP = null;
                GetPlaneCornerSKP = null;                
                GetLineDataSKP = null;
                GetLineLayerSKP = null;
                GetStatFaces = null;

                NativeLibrary.Free(libHandle);
                libHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Dispose(true) releases the library and marks the object disposed; SuppressFinalize then
        /// skips the finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// FreeLibrary and the disposed flag are both inside the disposing branch.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    FreeLibrary();
                    disposed = true;
                }
            }
        }

        ~ReadSKP()
        {
            Dispose(false);
        }
    }
}
