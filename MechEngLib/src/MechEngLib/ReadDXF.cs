/*
 * Loads a native geometry library from the assembly's folder, binds its exports to the delegate
 * fields, and copies its planes and lines into managed PlaneODA and LineODA arrays. GetUnitsData
 * must run first, because it loads the library and binds the delegates. LoadDXF then reads
 * everything and always unloads the library in its finally block, so each further import needs
 * another GetUnitsData call. CancelImport can run on another thread; libLock and the importing
 * flag decide which side unloads the library. GetNormal is a separate plane-fitting helper that
 * works on corner lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Cryptography;
using System.Numerics;

namespace MechEngLib
{
    public class ReadDXF: IDisposable
    {
        /// <summary>
        /// Expects a zero-terminated UTF-8 name; the length argument counts the bytes without the
        /// terminator, and pdf is passed through as an int flag.
        /// </summary>
        public delegate int pGetUnits(byte[] FileName, int nLen, int pdf);
        public ReadDXF.pGetUnits GetUnits = null; //specifies pointer to the function which can recognize units of the DXF file


        public delegate int pGetGeomObjs(bool cancel);
        public ReadDXF.pGetGeomObjs GetGeomObjs = null; //specifies pointer to the function which can read objects of the DXF file

        public delegate int pGetPlanesNumber();
        public ReadDXF.pGetPlanesNumber GetPlanesNumber = null; //specifies pointer to the function which can get total number of planes

        /// <summary>
        /// Fills five counts for plane Nl, and writes its color into the first three bytes of
        /// Colors.
        /// </summary>
        public delegate void pGetPlaneParams(int Nl, out int Nids, out int NcornsIds, out int NtrcIds, out int Nloops, out int Nlayer, byte[] Colors);
        public ReadDXF.pGetPlaneParams GetPlaneParams = null; //specifies pointer to the function which can get plane parameters

        public delegate void pGetPlaneData(int Npl, int[] Ids, int[] TrcIds, int[] Loops, byte[] Layer);
        public ReadDXF.pGetPlaneData GetPlaneData = null; //specifies pointer to the function which can get plane data

        public delegate void pGetPlaneCorner(int Npl, int Nid, double[] Corners);
        public ReadDXF.pGetPlaneCorner GetPlaneCorner = null;//specifies pointer to the function which can get a corner of a plane

        public delegate int pGetLinesNumber();
        public ReadDXF.pGetLinesNumber GetLinesNumber = null; //specifies pointer to the function which can get total number of lines

        /// <summary>
        /// Data must hold six doubles; nL receives the byte length that GetLineLayer then needs for
        /// the same index.
        /// </summary>
        public delegate void pGetLineData(int Nl, double[] Data, byte[] Colors, out int nL);
        public ReadDXF.pGetLineData GetLineData = null; //specifies pointer to the function which can get line data

        public delegate void pGetLineLayer(int Nl, byte[] Layer); 
        public ReadDXF.pGetLineLayer GetLineLayer = null; //specifies pointer to the function which can get line layer
        public const string CppFunctionsDLL = "OdGeom";//function library


        /// <summary>
        /// A non-zero value means the library is loaded and every delegate is bound; FreeLibrary
        /// resets it to zero.
        /// </summary>
        private IntPtr libHandle = IntPtr.Zero;

        private readonly object libLock = new object(); //guards unloading against a running import
        private bool importing = false; //true while LoadDXF is reading objects

        public int IndCurr; //current object index

        /// <summary>
        /// Returns -2 when the library cannot be loaded or an export is missing, -3 when the native
        /// call throws, and otherwise the native result, with the library left loaded for LoadDXF.
        /// </summary>
        public int GetUnitsData(string FileName, int isPdf)
        {
            int pNumBytes = System.Text.Encoding.UTF8.GetByteCount(FileName);
            // One extra byte holds the terminator; for example, "a.dxf" needs 5 bytes, so the
            // array has 6 and the last one is 0.
            byte[] byteArray = new byte[pNumBytes + 1];

            System.Text.Encoding.UTF8.GetBytes(FileName, 0, FileName.Length, byteArray, 0);
            byteArray[pNumBytes] = 0;

            // Both branches below overwrite this value, so the choice depends only on the OS.
            string sLibName = "OdGeom.dll";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                sLibName = "OdGeom.dll";
            }
            else
            {
                sLibName = "libOdGeom.dylib";
            }
            

            // The library is looked up beside this assembly, not on the system search path.
            string librarypath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                     sLibName);


            //load the library
            NativeLibrary.TryLoad(librarypath, out libHandle);
            // TryLoad leaves the handle at zero on failure, which is what this check relies on.
            if (libHandle  == IntPtr.Zero)
            {
                return -2;
            }

            //load the exported funcs       
            if (GetExportedFuncs(libHandle) == false)
            {
                NativeLibrary.Free(libHandle); //unload the library
                libHandle = IntPtr.Zero;
                return -2;
            }

            int isvalid = -1;

            try
            {
                isvalid = GetUnits(byteArray, pNumBytes, isPdf);
            }
            catch (Exception)
            {
                // Unloads on failure so that no library stays loaded after an error return.
                NativeLibrary.Free(libHandle); //unload the library
                libHandle = IntPtr.Zero;
                return -3;
            }

            return isvalid;
        }

        bool disposed = false;

        public PlaneODA[] planes; //specifies set PlaneODA objects which have been read from the file
        public LineODA[] lines;  //specifies set LineODA objects which have been read from the file

        public int NumberOfPlanes = 0; //number of planes
        public int NumberOfLines = 0;  //number of lines

        /// <summary>
        /// Requires a successful GetUnitsData first, because calling the null GetGeomObjs delegate
        /// throws; the finally block still runs in that case. Every coordinate is multiplied by
        /// ScaleUnits, so a corner at (1000, 2500, 0) with a scale of 0.001 becomes (1, 2.5, 0).
        /// </summary>
        public bool LoadDXF(float ScaleUnits, bool bLines, ref string ifConversionFailed)
        {
            int res = -1;
            // Setting the flag under the lock stops CancelImport from unloading the library while
            // the reads below run.
            lock (libLock) { importing = true; }
            try
            {
                res = GetGeomObjs(false);
                // Only -1 counts as failure; any other result goes on to read the objects.
                if (res == -1)
                {
                    return false;
                }

                NumberOfPlanes = GetPlanesNumber();
                
                // The array is sized for every native plane, but kept planes are packed at the
                // front: with id counts 5, 2, 3, 1, slots 0 and 1 are kept, slot 2 holds the
                // rejected last object, slot 3 stays null, and NumberOfPlanes becomes 2. Consumers
                // must use NumberOfPlanes, not planes.Length.
                planes = new PlaneODA[NumberOfPlanes];

                // One buffer is reused for every plane and line, and each native call overwrites
                // all three bytes.
                byte[] Colors = new byte[3];

                var Npl = 0;

                for (int i = 0; i < NumberOfPlanes; i++)
                {
                    planes[Npl] = new PlaneODA();
                    PlaneODA pl = planes[Npl];

                    int Nids = 0;
                    int Ncornsids = 0;
                    int Ntrcids = 0;
                    int Nloops = 0;
                    int Nlayer = 0;

                    GetPlaneParams(i, out Nids, out Ncornsids, out Ntrcids, out Nloops, out Nlayer, Colors);

                    // A plane with fewer than three corner ids is dropped, and the next plane
                    // reuses its slot because Npl is not advanced.
                    if (Nids >= 3)
                    {
                        Npl++;

                        // The buffers are sized from the counts that GetPlaneParams just returned,
                        // so GetPlaneData can fill them exactly.
                        int[] Ids = new int[Nids];
                        int[] TrcIds = new int[Ntrcids];
                        int[] Loops = new int[Nloops];

                        byte[] Layer = new byte[Nlayer];
                        GetPlaneData(i, Ids, TrcIds, Loops, Layer);

                        pl.Corner_Ids = new List<long>();
                        pl.Triangulated_Corner_Ids = new List<long>();

                        for (var j = 0; j < Nids; j++)
                        {
                            pl.Corner_Ids.Add(Ids[j]);
                        }


                        // Corner coordinates are counted by Ncornsids, not Nids; each corner is
                        // three doubles, scaled.
                        for (var j = 0; j < Ncornsids; j++)
                        {
                            var pts = new double[3];
                            GetPlaneCorner(i, j, pts);
                            List<Double> p = new List<double>();
                            p.Add(pts[0] * ScaleUnits);
                            p.Add(pts[1] * ScaleUnits);
                            p.Add(pts[2] * ScaleUnits);

                            pl.Corners.Add(p);
                        }

                        for (var j = 0; j < Ntrcids; j++)
                        {
                            pl.Triangulated_Corner_Ids.Add(TrcIds[j]);
                        }

                        pl.loops = new List<long>();

                        for (var j = 0; j < Nloops; j++)
                        {
                            pl.loops.Add(Loops[j]);
                        }

                        // The layer is decoded with Encoding.Default from exactly Nlayer bytes.
                        pl.Layer = System.Text.Encoding.Default.GetString(Layer);

                        pl.R = Colors[0];
                        pl.G = Colors[1];
                        pl.B = Colors[2];
                    }                
                } 

                // From here on NumberOfPlanes counts only the kept planes.
                NumberOfPlanes = Npl;

                NumberOfLines = GetLinesNumber();
                
                lines = new LineODA[NumberOfLines];

                // Reused for every line; all six values are scaled before the next call overwrites
                // them.
                var Data = new double[6];

                for (int i = 0; i < NumberOfLines; i++)
                { 
                    lines[i] = new LineODA();
                    LineODA l = lines[i];

                    int nLg = 0;

                    GetLineData(i, Data, Colors, out nLg);

                    byte[] pLayer;

                    l.PointXYZ = new List<double>();

                    for (int j = 0; j < 6; j++)
                    {
                        l.PointXYZ.Add(Data[j] * ScaleUnits);
                    }

                    l.R = Colors[0];
                    l.G = Colors[1];
                    l.B = Colors[2];

                    // Sized from nLg, so GetLineLayer has to follow GetLineData for the same
                    // index.
                    pLayer = new byte[nLg];

                    GetLineLayer(i, pLayer);

                    l.Layer = System.Text.Encoding.Default.GetString(pLayer);
                } 

                return true;
            }
            finally
            {
                // This runs after success, after the early false return, or after an exception. It
                // clears the flag and unloads the library, leaving every delegate null until
                // GetUnitsData is called again.
                lock (libLock)
                {
                    importing = false;
                    FreeLibrary();
                }
            }
        }

        /// <summary>
        /// Asks the native side to stop by calling GetGeomObjs(true), but only while the library is
        /// still loaded; it then unloads it, unless LoadDXF is still reading, which unloads it itself.
        /// </summary>
        public void CancelImport()
        {
            // LoadDXF holds this lock only around its flag changes, so this cancel can run while
            // GetGeomObjs(false) is still reading, yet it cannot interleave with LoadDXF's final
            // unload.
            lock (libLock)
            {
                try
                {
                    if (libHandle != IntPtr.Zero)
                        GetGeomObjs(true);
                }
                finally
                {
                    if (!importing)
                        FreeLibrary();
                }
            }
        }

        /// <summary>
        /// Clears the delegate fields before freeing the handle, so none of them keeps pointing
        /// into unloaded code. The handle check makes repeated calls harmless.
        /// </summary>
        void FreeLibrary()
        {
            if (libHandle != IntPtr.Zero)
            {
                GetUnits = null;
                GetGeomObjs = null;
                GetPlanesNumber = null;
                GetPlaneParams = null;
                GetPlaneData = null;
                GetPlaneCorner = null;
                GetLinesNumber = null;
                GetLineData = null;
                GetLineLayer = null;
                NativeLibrary.Free(libHandle);
                libHandle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops. Managed lists are cleared only when
        /// disposing is true, but the native handle is freed on both paths, because it is unmanaged
        /// and the finalizer has to release it too.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (planes != null)
                    {
                        for (int i = 0; i < planes.Length; i++)
                        {
                            if (planes[i] != null)
                            {
                                planes[i].Corner_Ids?.Clear();
                                planes[i].Triangulated_Corner_Ids?.Clear();
                                planes[i].Corners?.Clear();
                                planes[i].loops?.Clear();
                            }
                        }

                        planes = null;
                    }

                    if (lines != null)
                    {
                        for (int i = 0; i < lines.Length; i++)
                        {
                            if (lines[i] != null)
                            {
                                lines[i].PointXYZ?.Clear();
                            }
                        }

                        lines = null;
                    }
                }
                FreeLibrary();

                disposed = true;
            }
        }

        /// <summary>
        /// Reached only if Dispose was never called, since Dispose suppresses finalization; it
        /// frees only the native library.
        /// </summary>
        ~ReadDXF()
        {
            Dispose(false);
        }

        /// <summary>
        /// Each export is looked up by name and wrapped as a delegate; the first missing export
        /// stops the lookup and returns false.
        /// </summary>
        private bool GetExportedFuncs(IntPtr hdll)
        {
            NativeLibrary.TryGetExport(hdll, "GetUnits", out IntPtr ptr);
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            GetUnits = (ReadDXF.pGetUnits)Marshal.GetDelegateForFunctionPointer(ptr, typeof(ReadDXF.pGetUnits));

            NativeLibrary.TryGetExport(hdll, "GetGeomObjs", out ptr);
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            GetGeomObjs = (ReadDXF.pGetGeomObjs)Marshal.GetDelegateForFunctionPointer(ptr, typeof(ReadDXF.pGetGeomObjs));


            NativeLibrary.TryGetExport(hdll, "GetPlanesNumber", out ptr);
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            GetPlanesNumber = (ReadDXF.pGetPlanesNumber)Marshal.GetDelegateForFunctionPointer(ptr, typeof(ReadDXF.pGetPlanesNumber));

            NativeLibrary.TryGetExport(hdll, "GetPlaneParams", out ptr);
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            GetPlaneParams = (ReadDXF.pGetPlaneParams)Marshal.GetDelegateForFunctionPointer(ptr, typeof(ReadDXF.pGetPlaneParams));

            NativeLibrary.TryGetExport(hdll, "GetPlaneData", out ptr);
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            GetPlaneData = (ReadDXF.pGetPlaneData)Marshal.GetDelegateForFunctionPointer(ptr, typeof(ReadDXF.pGetPlaneData));

            NativeLibrary.TryGetExport(hdll, "GetPlaneCorner", out ptr);
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            GetPlaneCorner = (ReadDXF.pGetPlaneCorner)Marshal.GetDelegateForFunctionPointer(ptr, typeof(ReadDXF.pGetPlaneCorner));

            NativeLibrary.TryGetExport(hdll, "GetLinesNumber", out ptr);
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            GetLinesNumber = (ReadDXF.pGetLinesNumber)Marshal.GetDelegateForFunctionPointer(ptr, typeof(ReadDXF.pGetLinesNumber));

            NativeLibrary.TryGetExport(hdll, "GetLineData", out ptr);
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            GetLineData = (ReadDXF.pGetLineData)Marshal.GetDelegateForFunctionPointer(ptr, typeof(ReadDXF.pGetLineData));

            NativeLibrary.TryGetExport(hdll, "GetLineLayer", out ptr);
            if (ptr == IntPtr.Zero)
            {
                return false;
            }
            GetLineLayer = (ReadDXF.pGetLineLayer)Marshal.GetDelegateForFunctionPointer(ptr, typeof(ReadDXF.pGetLineLayer));

            return true;
        }

        /// <summary>
        /// Fits a plane through the first three points in float precision and returns its unit
        /// normal and D with Normal·P = D, because System.Numerics stores Normal·P + D = 0. For
        /// example, (0,0,2), (1,0,2) and (0,1,2) give normal (0,0,1) with Pn.D = -2, so D comes
        /// back as 2. At least three points, each with three values, are required, or list indexing
        /// throws.
        /// </summary>
        public bool GetNormal(List<List<Double>> Pnts, out List<Double> Normal, out Double D)
        {
            var Pn = System.Numerics.Plane.CreateFromVertices(new Vector3((float)Pnts[0][0], (float)Pnts[0][1], (float)Pnts[0][2]),
                                          new Vector3((float)Pnts[1][0], (float)Pnts[1][1], (float)Pnts[1][2]),
                                          new Vector3((float)Pnts[2][0], (float)Pnts[2][1], (float)Pnts[2][2]));
            Normal = new List<Double>();
            Normal.Add(Pn.Normal.X);
            Normal.Add(Pn.Normal.Y);
            Normal.Add(Pn.Normal.Z);
            D = -Pn.D;

            // Collinear or repeated points give a zero cross product, and normalizing it produces
            // NaN, which is what this check detects.
            if (Double.IsNaN(Pn.D) || Double.IsNaN(Pn.Normal.X) || Double.IsNaN(Pn.Normal.Y) || Double.IsNaN(Pn.Normal.Z))
            {
                if (Pnts.Count > 3)
                {
                   // Slides a window of three consecutive points, so five points try (1,2,3) and
                   // then (2,3,4), returning at the first fit without NaN. If every window fails,
                   // the method returns false with the NaN values from the last window.
                   for (int i=3;i<Pnts.Count; i++)
                   {
                      Pn = System.Numerics.Plane.CreateFromVertices(new Vector3((float)Pnts[i-2][0], (float)Pnts[i-2][1], (float)Pnts[i-2][2]),
                                                    new Vector3((float)Pnts[i-1][0], (float)Pnts[i-1][1], (float)Pnts[i-1][2]),
                                                    new Vector3((float)Pnts[i][0],   (float)Pnts[i][1],   (float)Pnts[i][2]));
                      Normal = new List<Double>();
                      Normal.Add(Pn.Normal.X);
                      Normal.Add(Pn.Normal.Y);
                      Normal.Add(Pn.Normal.Z);
                      D = -Pn.D;

                      if (!(Double.IsNaN(Pn.D) || Double.IsNaN(Pn.Normal.X) || Double.IsNaN(Pn.Normal.Y) || Double.IsNaN(Pn.Normal.Z)))
                      {
                         return true;
                      }
                   }
                }
                return false;
            }           
            return true;
        }
    }
}
