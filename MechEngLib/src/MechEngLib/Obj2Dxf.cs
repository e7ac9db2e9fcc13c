/*
 * Loads a native geometry library, binds its exported functions to delegates, and drives it to
 * turn an array model into blocks and inserts that are then written to a file. A caller loads the
 * library with LoadDll, calls Convert2Block for each array, writes the result with Save2File and
 * releases everything with FreeDll. For each product, Convert2Block reads the OBJ mesh from disk
 * through GetVerticesAndFacesOfAnObj and OBJ_Read, streams the vertices and faces to the library,
 * and caches the returned block id in BlockIDs. Later units of the same product then only add
 * inserts. Frame units, suspension points, the remaining units and a final array-level insert are
 * emitted in that order, and any -1 from the library ends the conversion with false.
 */
using System;
using DORVOLIO;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Utilities;

namespace MechEngLib
{
    /// <summary>
    /// Wraps one loaded native library. Every delegate field stays null until LoadDll succeeds, so
    /// no other public method can be called before it.
    /// </summary>
    internal class Obj2Dxf
    {
        /// <summary>
        /// Static, so the handle is shared by all instances, while the delegates bound from it are
        /// per instance. A LoadDll on a second instance replaces the handle that FreeDll will
        /// release.
        /// </summary>
        static IntPtr libHandle = IntPtr.Zero;
        /// <summary>
        /// Folder prefix for every OBJ path. It is concatenated directly with the product id, so it
        /// must end with a path separator, for example "objs/" plus "X" gives "objs/X.obj".
        /// </summary>
        public static string m_ObjFilePath;
        /// <summary>
        /// Each delegate type mirrors the signature of one native export of the same name. The
        /// int-returning ones signal failure with -1, which is the only value the callers in this
        /// class test for.
        /// </summary>
        public delegate int pInitDb(int Nacc);
        public pInitDb InitDb;
        /// <summary>
        /// Takes the output path as a NUL-terminated char array plus its length without the NUL.
        /// The library can hand back an error buffer and its length through the out parameters.
        /// </summary>
        public delegate int pOutputDB(char[] FileName, int nLen, out char[] Error, out int Elen, int nFormat, int nUnits);
        public pOutputDB OutputDB;
        public delegate int pConvertObj(char[] productId, int nLenId, float ScaleUnits, int LayersForAccessory);
        public pConvertObj ConvertObj;
        public delegate int pConvertObjSP(char[] productId, int nLenId, float ScaleUnits, int LayersForAccessory);
        public pConvertObjSP ConvertObjSP;
        /// <summary>
        /// Places an existing block: Nblock is an id returned by ConvertObj or ConvertObjSP, Ang0
        /// and RAng0 are the two angles Convert2Block passes, X, Y, Z is the scaled position, and
        /// Orientation is 0 or 1 in the calls made here.
        /// </summary>
        public delegate int pCreateInsert(int Nblock, double Ang0, double RAng0, double X, double Y, double Z, int Orientation, int LayersForAccessory);
        public pCreateInsert CreateInsert;
        public delegate int pCreateInsert_HAngle(double Ang0, double X, double Y, double Z);
        public pCreateInsert_HAngle CreateInsert_HAngle;
        public delegate int pCreateInsert_HAngleSub(int SubOrient, double Ang0, double X, double Y, double Z);
        public pCreateInsert_HAngleSub CreateInsert_HAngleSub;
        public delegate int pCreateBlock4Array(char[] arrName, int arrNameLength, float ScaleUnits);
        public pCreateBlock4Array CreateBlock4Array;
        /// <summary>
        /// SetVertices and SetFace are called once per vertex and once per face between InitDataDLL
        /// and ConvertObj. They accumulate the mesh that ConvertObj then turns into a block.
        /// </summary>
        public delegate void pSetVertices(float X, float Y, float Z);
        public pSetVertices SetVertices;
        public delegate void pSetFace(int N, int[] FV);
        public pSetFace SetFace;
        public delegate void pInitDataDLL();
        public pInitDataDLL InitDataDLL;
        public delegate void pReleaseODA();
        public pReleaseODA ReleaseODA;
        public delegate void pInitODA();
        public pInitODA InitODA;
        /// <summary>
        /// Called once per point before ConvertObjSP, which gathers the accumulated points into one
        /// suspension-points block.
        /// </summary>
        public delegate void pSetSuspPoint(float X, float Y, float Z);
        public pSetSuspPoint SetSuspPoint;
        public delegate void pSetFrameSuspPoint(float X, float Y, float Z);
        public pSetFrameSuspPoint SetFrameSuspPoint;
        /// <summary>
        /// Maps a product id (or a suspension-points key) to the block id the library returned. It
        /// persists across Convert2Block calls until BlockIDsInit or LoadDll replaces it, so
        /// geometry for a product is uploaded only once per dictionary lifetime.
        /// </summary>
        private Dictionary<string, int> BlockIDs;
        /// <summary>
        /// Leaves BlockIDs null. Convert2Block reads BlockIDs.Count, so LoadDll or BlockIDsInit
        /// must run first.
        /// </summary>
        public Obj2Dxf()
        {

        }

        /// <summary>
        /// Starts a fresh cache, so the next Convert2Block uploads every product's geometry again
        /// instead of reusing block ids from earlier arrays.
        /// </summary>
        public void BlockIDsInit()
        {
            BlockIDs = new Dictionary<string, int>();
        }
        /// <summary>
        /// Builds one array in four passes: frame units, then optional suspension points, then
        /// every remaining unit, then a single insert of the whole array at its origin. Returns
        /// false as soon as a mesh cannot be read or any native call returns -1. Blocks already
        /// created by that point stay in the library and in BlockIDs.
        /// </summary>
        public bool Convert2Block(ArrayModel arrayModel, float ScaleUnits, DORVOLIO.DxfExportModel dxfExportModel, PointForOutput[] Pnts)
        {
            float angleToRotate;
            VerticesAndFacesOfAnObj verticesAndFacesForThisUnit;
            int iFrameBlockID = 0;
            Point3D correctedPosition;
            // arrId and nameArr hold the same text. arrId is only used later to build the
            // suspension-points cache key.
            String arrId = arrayModel.ArrayId.ToString();
            // The accessory-layer flag is passed to the library as 0 or 1. The per-unit value dam
            // is reset from it before each frame unit and each non-acoustical unit, and stays 0
            // for acoustical units.
            int nLayers = dxfExportModel.Data.CreateLayersForAccessory ? 1 : 0;
            string nameArr = arrayModel.ArrayId.ToString();
            // Native calls receive strings as char arrays with a trailing NUL, while the length
            // argument excludes it. For array id 12 the call sends '1','2','\0' with length 2.
            char[] name = (nameArr + "\0").ToCharArray();
            // Opens a new block for this array. Any -1 stops the conversion before anything is
            // placed.
            int res = CreateBlock4Array(name, nameArr.Length, ScaleUnits);
            if (res == -1)
            {
                return false;
            }
            // Once set by a "Low" detail level, isSimple stays true for the rest of the call, so
            // every later mesh is read from the simplified folder.
            bool isSimple = false;
            int dam = 0;
            // The whole suspension-point section is nested in this check, so an array with no
            // frame units gets neither frame inserts nor suspension points.
            if (arrayModel.output.frameUnits.Count > 0)
            {
                foreach (MechanicalUnitOutput item in arrayModel.output.frameUnits)
                {
                    correctedPosition = item.position;
                    correctedPosition.Scale(ScaleUnits);
                    // In a mixed ground stack each frame unit keeps its own absolute angle.
                    // Otherwise the first unit's absolute angle is added, for example 5 plus -10
                    // gives -5 degrees.
                    if (arrayModel.IsMixedGroundStack)
                        angleToRotate = item.AbsAngleInDeg;
                    else
                        angleToRotate = item.AbsAngleInDeg + arrayModel[0].AngleAbsolute;
                    // For this one product the combined angle is limited to -38 degrees, so -45
                    // becomes -38 while -30 is kept. The suspension-point branch further down
                    // applies a matching special rotation when the first unit's angle is below
                    // -38.
                    if (item.productId == "SRX_900LA_PB" && angleToRotate < -38f)
                        angleToRotate = -38f;
                    String objPath = m_ObjFilePath;
                    if (dxfExportModel.Data.DetailLevel == "Low")
                    {
                        objPath += "simplified_objs/";
                        isSimple = true;
                    }
                    String fileName = objPath + item.productId + ".obj";
                    char[] unitNameOutput = (fileName + "\0").ToCharArray();
                    char[] unitName = item.productId.ToCharArray();
                    dam = 0;
                    if (nLayers == 1)
                    {
                        dam = 1;
                    }
                    // Called for every frame unit, including cached ones. On a cache miss it is
                    // the call that precedes the vertex and face upload when the dictionary is
                    // already non-empty.
                    InitDataDLL();
                    // An empty cache means nothing has been converted yet, so the mesh is always
                    // uploaded. Otherwise a cached product reuses its block id, and only an unseen
                    // product is uploaded.
                    if (BlockIDs.Count == 0)
                    {
                        // A read failure, including the NO_FRAME placeholder, aborts the whole
                        // array rather than skipping the unit.
                        if (!GetVerticesAndFacesOfAnObj(item.productId, out verticesAndFacesForThisUnit, ScaleUnits, isSimple))
                            return false;
                        InitDataDLL();
                        foreach (Point3D item3d in verticesAndFacesForThisUnit.Vertices)
                            SetVertices(item3d.X, item3d.Y, item3d.Z);
                        foreach (Face itemFace in verticesAndFacesForThisUnit.Faces)
                            SetFace(itemFace.listFV.Count, itemFace.listFV.ToArray());
                        // The product id, without a NUL terminator here, names the block. The
                        // returned id is cached under that product so later units of the same
                        // product skip the upload.
                        iFrameBlockID = ConvertObj(unitName, item.productId.Length, ScaleUnits, dam);
                        if (iFrameBlockID == -1)
                        {
                            return false;
                        }
                        else
                        {
                            // Dictionary.Add throws if the key is already present. It is only
                            // reached for keys that were not found in the cache.
                            BlockIDs.Add(item.productId, iFrameBlockID);
                        }
                    }
                    else if (BlockIDs.ContainsKey(item.productId))
                    {
                        iFrameBlockID = BlockIDs[item.productId];
                    }
                    else
                    {
                        if (!GetVerticesAndFacesOfAnObj(item.productId, out verticesAndFacesForThisUnit, ScaleUnits, isSimple))
                            return false;
                        foreach (Point3D item3d in verticesAndFacesForThisUnit.Vertices)
                            SetVertices(item3d.X, item3d.Y, item3d.Z);
                        foreach (Face itemFace in verticesAndFacesForThisUnit.Faces)
                            SetFace(itemFace.listFV.Count, itemFace.listFV.ToArray());
                        iFrameBlockID = ConvertObj(unitName, item.productId.Length, ScaleUnits, dam);
                        if (iFrameBlockID == -1)
                        {
                            return false;
                        }
                        else
                        {
                            BlockIDs.Add(item.productId, iFrameBlockID);
                        }
                    }
                    Point3D rotatedPosition;
                    // Rotates the scaled position about the X axis by the first unit's absolute
                    // angle in radians. For an angle of pi/2, a position of (x, 1, 0) becomes (x,
                    // 0, 1). Mixed ground stacks skip this because each unit's angle is already
                    // absolute.
                    if (arrayModel.IsMixedGroundStack)
                        rotatedPosition = correctedPosition;
                    else
                    {
                        float angleAbs = arrayModel[0].AngleAbsoluteInRad;
                        rotatedPosition = new Point3D(correctedPosition.X,
                                                      (float)(correctedPosition.Y * Math.Cos(angleAbs) - correctedPosition.Z * Math.Sin(angleAbs)),
                                                      (float)(correctedPosition.Y * Math.Sin(angleAbs) + correctedPosition.Z * Math.Cos(angleAbs)));
                    }
                    // Frame inserts use the unit's own orientation value and a second angle of 0.
                    res = CreateInsert(iFrameBlockID, angleToRotate, 0, rotatedPosition.X, rotatedPosition.Y, rotatedPosition.Z, item.Orientation, dam);
                    if (res == -1)
                    {
                        return false;
                    }
                }


                //Suspensions Points
                if (dxfExportModel.Data.IncludeSuspensionPoints && arrayModel.IsFlown)
                {
                    // Pnts may be null, in which case only the highlight points are used. Each
                    // coordinate is scaled here because these points are not scaled anywhere else.
                    if (Pnts != null)
                    {
                        foreach (PointForOutput point in Pnts)
                        {
                            SetSuspPoint(point.X * ScaleUnits, point.Y * ScaleUnits, point.Z * ScaleUnits);
                        }
                    }
                    if (arrayModel.output.frameUnits.Count > 0)
                        foreach (MechanicalUnitOutput munits in arrayModel.output.frameUnits)
                            if (munits.highlightPoints.Count > 0)
                            {
                                for (int iHP = 0; iHP < munits.highlightPoints.Count; iHP++)
                                    if (munits.highlightPoints[iHP].VisualLinesNeeded)
                                    {
                                        for (int j = 0; j < munits.highlightPoints[iHP].points.Count; j++)
                                        {
                                            PointForOutput hp = munits.highlightPoints[iHP].points[j];
                                            // Highlight points are in model units relative to
                                            // their frame unit. They are rotated, shifted by the
                                            // unit's unscaled position, and scaled only when sent.
                                            float angleAbs = arrayModel[0].AngleAbsoluteInRad;
                                            _UnitType uType = _UnitType.BASE_UNIT_TYPE;
                                            // uType ends up as the type of the last unit in the
                                            // array whose product id matches this frame unit. It
                                            // stays BASE_UNIT_TYPE when none match.
                                            foreach (var itemToSearch in arrayModel.unitsInArray)
                                            {
                                                if (munits.productId == itemToSearch.ProductId)
                                                {
                                                    uType = ProductStore.GetUnitType(itemToSearch);
                                                }
                                            }
                                            // The branch depends on the array's first product
                                            // being a mini frame or on the frame being a
                                            // mechanical suspension bar. Every other frame goes to
                                            // the else branch, which rotates only for the listed
                                            // products.
                                            if (MEConstants.IsMiniFrame(arrayModel.First.ProductId) || uType == _UnitType.MECHANICAL_SUSPENSION_BAR)
                                            {
                                                // The Y term uses sin(−a) where the Z term uses
                                                // sin(a), so this is not the rotation used for frame
                                                // positions above. Here X is taken from the point
                                                // unrotated; the unit offset is added below.
                                                Point3D rotatedPosition = new Point3D(hp.X, (float)(hp.Y * Math.Cos(angleAbs) - hp.Z * Math.Sin(-angleAbs)),
                                                                          (float)(hp.Y * Math.Sin(-angleAbs) + hp.Z * Math.Cos(angleAbs)));
                                                // The offset is added in model units, and the
                                                // result is scaled once when passed to
                                                // SetSuspPoint.
                                                Point3D uShiftedPoint = new Point3D(hp.X + munits.position.X,
                                                                                  rotatedPosition.Y + munits.position.Y,
                                                                                  rotatedPosition.Z + munits.position.Z);
                                                SetSuspPoint(uShiftedPoint.X * ScaleUnits, uShiftedPoint.Y * ScaleUnits, uShiftedPoint.Z * ScaleUnits);
                                            }
                                            else
                                            {
                                                // For these products the point is rotated by the
                                                // frame unit's own absolute angle converted to
                                                // radians. The rotated Y and Z values are passed as
                                                // the two values of a PointF to the PointForOutput
                                                // constructor, which decides how they map onto X, Y
                                                // and Z.
                                                if (munits.productId == "VRX_AF"
                                                    || munits.productId == "VRX_AF_II"
                                                    || munits.productId == "VRX_SMAF")
                                                {
                                                    float angleToRotateVRX = MathHelper.Deg2Rad(munits.AbsAngleInDeg, 4);
                                                    hp = new PointForOutput(new System.Drawing.PointF(
                                                        (float)(hp.Y * Math.Cos(angleToRotateVRX) - hp.Z * Math.Sin(angleToRotateVRX)),
                                                        (float)(hp.Y * Math.Sin(angleToRotateVRX) + hp.Z * Math.Cos(angleToRotateVRX))));
                                                }
                                                else if (munits.productId == "SRX_900LA_PB" && arrayModel.First.AngleAbsolute < -38)
                                                {
                                                    float angleToRotateSRX = MathHelper.Deg2Rad(munits.AbsAngleInDeg, 4);
                                                    hp = new PointForOutput(new System.Drawing.PointF(
                                                        (float)(hp.Y * Math.Cos(angleToRotateSRX) - hp.Z * Math.Sin(angleToRotateSRX)),
                                                        (float)(hp.Y * Math.Sin(angleToRotateSRX) + hp.Z * Math.Cos(angleToRotateSRX))));
                                                }
                                                // Points of products without a special rotation are
                                                // only shifted by the unit position and then scaled.
                                                Point3D uShiftedPoint = new Point3D(hp.X + munits.position.X,
                                                                                    hp.Y + munits.position.Y, hp.Z + munits.position.Z);
                                                SetSuspPoint(uShiftedPoint.X * ScaleUnits, uShiftedPoint.Y * ScaleUnits, uShiftedPoint.Z * ScaleUnits);
                                            }
                                        }
                                    }
                            }
                    {
                        // Runs whenever suspension output is enabled for a flown array, even if no
                        // point was sent. The block name adds the array id, for example array 3
                        // gives "Suspension_Points3".
                        string nameSP = "Suspension_Points" + arrayModel.ArrayId.ToString();
                        char[] name2 = (nameSP + "\0").ToCharArray();
                        iFrameBlockID = ConvertObjSP(name2, nameSP.Length, ScaleUnits, dam);
                        if (iFrameBlockID == -1)
                        {
                            return false;
                        }
                        // The cache key repeats the array id, for example "Suspension_Points33"
                        // for array 3. A second conversion of the same array id without
                        // BlockIDsInit makes Add throw, because the key already exists.
                        BlockIDs.Add(nameSP + arrId, iFrameBlockID);
                        angleToRotate = arrayModel[0].AngleAbsolute;
                        // The suspension block is inserted at the origin, turned only by the first
                        // unit's absolute angle, with orientation 0. This result is not checked,
                        // and res is overwritten by the later inserts.
                        res = CreateInsert(iFrameBlockID, angleToRotate, 0, 0, 0, 0, 0, dam);
                    }
                }
            }
            //This is to get the roll angle if present
            var rollAngle = arrayModel[0].RollAngle;

            // Walks the units by index. arrayModel[i], unitsInArray[i] and output.units[i] must
            // describe the same unit and each needs at least NumberOfObjects entries.
            for (int i = 0; i < arrayModel.NumberOfObjects; i++)
            {
                dam = 0;
                // Acoustical units are always placed. Other units are skipped when they are the
                // NO_FRAME placeholder, one of two specific products, or share a product id with
                // any frame unit already placed in the first pass.
                if (!ProductStore.IsAcousticalUnit(arrayModel.unitsInArray[i]))
                {
                    if (nLayers == 1)
                    {
                        dam = 1;
                    }
                    bool isMechanicalBar = false;
                    if (arrayModel[i].ProductId == "NO_FRAME")
                    {
                        continue;
                    }
                    foreach (var item in arrayModel.output.frameUnits)
                    {
                        if (item.productId == arrayModel[i].ProductId)
                        {
                            isMechanicalBar = true;
                            break;
                        }
                    }
                    if (arrayModel[i].ProductId == "SRX_906LA_PB" || arrayModel[i].ProductId == "SRX_910LA_PB" || isMechanicalBar)
                    {
                        continue;
                    }
                }
                // Positions here are scaled but not rotated, unlike frame positions, because each
                // unit's absolute angle goes straight into CreateInsert.
                correctedPosition = arrayModel.output.units[i].position;
                correctedPosition.Scale(ScaleUnits);
                String objPath = m_ObjFilePath;
                if (dxfExportModel.Data.DetailLevel == "Low")
                {
                    objPath += "simplified_objs\\";
                    isSimple = true;
                }
                String fileName = objPath + arrayModel[i].ProductId + ".obj";
                char[] unitNameOutput = (fileName + "\0").ToCharArray();
                char[] unitName = arrayModel[i].ProductId.ToCharArray();
                // Same cache logic as the frame pass. Both the empty-cache branch and the miss
                // branch call InitDataDLL before streaming vertices and faces.
                if (BlockIDs.Count == 0)
                {
                    if (!GetVerticesAndFacesOfAnObj(arrayModel[i].ProductId, out verticesAndFacesForThisUnit, ScaleUnits, isSimple))
                        return false;
                    InitDataDLL();
                    foreach (Point3D item3d in verticesAndFacesForThisUnit.Vertices)
                        SetVertices(item3d.X, item3d.Y, item3d.Z);
                    foreach (Face itemFace in verticesAndFacesForThisUnit.Faces)
                        SetFace(itemFace.listFV.Count, itemFace.listFV.ToArray());
                    iFrameBlockID = ConvertObj(unitName, arrayModel[i].ProductId.Length, ScaleUnits, dam);
                    if (iFrameBlockID == -1)
                    {
                        return false;
                    }
                    else
                    {
                        BlockIDs.Add(arrayModel[i].ProductId, iFrameBlockID);
                    }
                }
                else if (BlockIDs.ContainsKey(arrayModel[i].ProductId))
                {
                    iFrameBlockID = BlockIDs[arrayModel[i].ProductId];
                }
                else
                {
                    if (!GetVerticesAndFacesOfAnObj(arrayModel[i].ProductId, out verticesAndFacesForThisUnit, ScaleUnits, isSimple))
                        return false;
                    InitDataDLL();
                    foreach (Point3D item3d in verticesAndFacesForThisUnit.Vertices)
                        SetVertices(item3d.X, item3d.Y, item3d.Z);
                    foreach (Face itemFace in verticesAndFacesForThisUnit.Faces)
                        SetFace(itemFace.listFV.Count, itemFace.listFV.ToArray());
                    iFrameBlockID = ConvertObj(unitName, arrayModel[i].ProductId.Length, ScaleUnits, dam);
                    if (iFrameBlockID == -1)
                    {
                        return false;
                    }
                    else
                    {
                        BlockIDs.Add(arrayModel[i].ProductId, iFrameBlockID);
                    }
                }
                // This is replacing the roll angle with the one selected by user for manually rolled speakers
                if (rollAngle != null && rollAngle != 0)
                    res = CreateInsert(iFrameBlockID, arrayModel[i].AngleAbsolute, rollAngle.Value, correctedPosition.X, correctedPosition.Y, correctedPosition.Z, 0, dam);
                else
                {
                    if (arrayModel[i].orientation == _Orientation.REAR)
                        res = CreateInsert(iFrameBlockID, arrayModel[i].AngleAbsolute, 0, correctedPosition.X, correctedPosition.Y, correctedPosition.Z, 1, dam);
                    else
                        res = CreateInsert(iFrameBlockID, arrayModel[i].AngleAbsolute, 0, correctedPosition.X, correctedPosition.Y, correctedPosition.Z, 0, dam);
                }
                if (res == -1)
                {
                    return false;
                }
            }
            // The array origin is scaled like every other position before the final insert that
            // places the whole array with its horizontal angle.
            var origin = arrayModel.origin;
            origin.Scale(ScaleUnits);
            // MELDAVEL arrays also pass the subwoofer orientation. Both calls place the whole array at
            // its origin with the horizontal angle.
            if (arrayModel.IsMELDAVEL)
            {
                // The enum value is cast to int and passed as the sub orientation.
                res = CreateInsert_HAngleSub((int)arrayModel.SubWooferOrientation, arrayModel.HorizontalAngle, origin.X, origin.Y, origin.Z);
            }
            else
            {
                res = CreateInsert_HAngle(arrayModel.HorizontalAngle, origin.X, origin.Y, origin.Z);
            }
            if (res == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the platform-specific library from the folder of the executing assembly, then
        /// binds all exports, then initialises the database with the accessories flag as 0 or 1.
        /// Finally it creates an empty block cache. It returns false at the first step that fails,
        /// leaving earlier state, including libHandle, in place.
        /// </summary>
        public bool LoadDll(bool bAccessories)
        {
            string dllName = "OdGeom.dll";
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                dllName = "OdGeom.dll";
            else
                dllName = "libOdGeom.dylib";
            libHandle = NativeLibrary.Load(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), dllName));
            if (libHandle == IntPtr.Zero)
            {
                return false;
            }
            if (!GetExportedFuncs(libHandle))
            {
                return false;
            }
            int iAccessories = bAccessories ? 1 : 0;
            if (InitDb(iAccessories) == -1)
            {
                return false;
            }
            BlockIDs = new Dictionary<string, int>();

            return true;
        }

        /// <summary>
        /// Resolves fifteen exports by name and wraps each in its delegate. It returns true only
        /// when every one resolves. On the first failure it returns false with the delegates
        /// assigned so far kept.
        /// </summary>
        private bool GetExportedFuncs(IntPtr hdll)
        {
            IntPtr ptrFn = NativeLibrary.GetExport(hdll, "InitDb");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            InitDb = (pInitDb)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pInitDb));
            if (InitDb == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "ConvertObj");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            ConvertObj = (pConvertObj)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pConvertObj));
            if (ConvertObj == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "ConvertObjSP");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            ConvertObjSP = (pConvertObjSP)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pConvertObjSP));
            if (ConvertObjSP == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "CreateBlock4Array");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            CreateBlock4Array = (pCreateBlock4Array)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pCreateBlock4Array));
            if (CreateBlock4Array == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "CreateInsert");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            CreateInsert = (pCreateInsert)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pCreateInsert));
            if (CreateInsert == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "CreateInsert_HAngle");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            CreateInsert_HAngle = (pCreateInsert_HAngle)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pCreateInsert_HAngle));
            if (CreateInsert_HAngle == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "CreateInsert_HAngleSub");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            CreateInsert_HAngleSub = (pCreateInsert_HAngleSub)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pCreateInsert_HAngleSub));
            if (CreateInsert_HAngleSub == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "OutputDB");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            OutputDB = (pOutputDB)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pOutputDB));
            if (OutputDB == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "SetVertices");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            SetVertices = (pSetVertices)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pSetVertices));
            if (SetVertices == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "SetFace");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            SetFace = (pSetFace)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pSetFace));
            if (SetFace == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "SetSuspPoint");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            SetSuspPoint = (pSetSuspPoint)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pSetSuspPoint));
            if (SetSuspPoint == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "SetFrameSuspPoint");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            SetFrameSuspPoint = (pSetFrameSuspPoint)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pSetFrameSuspPoint));
            if (SetFrameSuspPoint == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "InitDataDLL");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            InitDataDLL = (pInitDataDLL)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pInitDataDLL));
            if (InitDataDLL == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "ReleaseODA");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            ReleaseODA = (pReleaseODA)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pReleaseODA));
            if (ReleaseODA == null)
            {
                return false;
            }
            ptrFn = NativeLibrary.GetExport(hdll, "InitODA");
            if (ptrFn == IntPtr.Zero)
            {
                return false;
            }
            InitODA = (pInitODA)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(pInitODA));
            if (InitODA == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// ReleaseODA is called through a delegate that points into the library, so it has to run
        /// before the library is freed. Afterwards libHandle is zero, but the delegate fields still
        /// hold their old values.
        /// </summary>
        public void FreeDll()
        {
            ReleaseODA();
            NativeLibrary.Free(libHandle);
            libHandle = IntPtr.Zero;
        }
        /// <summary>
        /// Returns false with a null result for the NO_FRAME placeholder. Otherwise the result is
        /// whatever OBJ_Read produced, which is null, with false returned, when the file could not be read.
        /// </summary>
        private static bool GetVerticesAndFacesOfAnObj(string productId, out VerticesAndFacesOfAnObj verticesAndFacesForThisUnit, float ScaleUnits, bool bSimple = false)
        {
            // The NO_FRAME placeholder has no mesh, so it reports failure without touching the
            // disk.
            if (productId == "NO_FRAME")
            {
                verticesAndFacesForThisUnit = null;
                return false;
            }
            string fileName = m_ObjFilePath;
            if (bSimple)
            {
                // The simplified meshes live in a subfolder of m_ObjFilePath under the same
                // product id. OBJ_Read adds the ".obj" extension.
                fileName += "simplified_objs/";
            }
            OBJ_Read(fileName + productId, ScaleUnits, out verticesAndFacesForThisUnit);
            return verticesAndFacesForThisUnit != null;
        }
        /// <summary>
        /// Sends the path NUL-terminated with its length excluding the NUL, plus the caller's
        /// format and unit codes. It returns false only when OutputDB returns -1.
        /// </summary>
        public bool Save2File(string Path, int nFormat, int nUnits)
        {
            char[] name = (Path + "\0").ToCharArray();
            char[] Error;
            int Elen;

            if (OutputDB(name, Path.Length, out Error, out Elen, nFormat, nUnits) == -1)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Streams an OBJ file line by line into vertex, normal and face lists. Vertices are
        /// multiplied by ScaleUnits as they are read, while normals are kept as written.
        /// </summary>
        private static void OBJ_Read(string strFileIn, float ScaleUnits, out VerticesAndFacesOfAnObj verticesAndFacesOfAnObj)
        {
            String line;
            List<Point3D> vertices = new List<Point3D>();
            List<Face> faces = new List<Face>();
            List<Point3D> normals = new List<Point3D>();
            try
            {
                using (StreamReader reader = new StreamReader(strFileIn + ".obj"))
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Tokens come from splitting on single spaces, so coordinates must be
                        // separated by exactly one space. An unparsable coordinate ends reading of
                        // the whole file, and the mesh keeps whatever was read so far.
                        // float.TryParse uses the invariant culture, so the decimal separator
                        // is a dot.
                        if (line.Contains("v "))
                        {
                            String[] strCoor = line.Split(' ');
                            if (!float.TryParse(strCoor[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) ||
                               !float.TryParse(strCoor[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y) ||
                               !float.TryParse(strCoor[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float z))
                            {
                                break;
                            }
                            vertices.Add(new Point3D(x * ScaleUnits, y * ScaleUnits, z * ScaleUnits));
                        }
                        if (line.Contains("vn "))
                        {
                            String[] strCoor = line.Split(' ');
                            if (!float.TryParse(strCoor[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) ||
                               !float.TryParse(strCoor[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y) ||
                               !float.TryParse(strCoor[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float z))
                            {
                                break;
                            }
                            normals.Add(new Point3D(x, y, z));
                        }
                        if (line.Contains("f "))
                        {
                            String[] strTokens = line.Split(' ');
                            int tokensNumber = strTokens.Length - 1;
                            Face face = new Face();
                            // Each face token is "v", "v/vt", "v//vn" or "v/vt/vn". Empty tokens
                            // from repeated spaces are skipped. Example: "f 1/4/7 2/5/7 3/6/7"
                            // gives listFV [0, 1, 2] and Nnorm 7.
                            for (int i = 1; i <= tokensNumber; i++)
                            {
                                if (strTokens[i] != "")
                                {
                                    String[] strNumbers = strTokens[i].Split('/');
                                    if (!int.TryParse(strNumbers[0], out int x))
                                    {
                                        // This break only stops reading the current face. The face
                                        // is still added with the indices parsed before the bad
                                        // token.
                                        break;
                                    }
                                    // OBJ vertex indices start at 1, so one is subtracted to index
                                    // the zero-based Vertices list.
                                    face.listFV.Add(x - 1);
                                    // The normal index is taken only from the last slash-separated
                                    // part of the first token. Faces without slashes keep Nnorm at
                                    // 0.
                                    if (i == 1 && strNumbers.Length > 1)
                                    {
                                        if (!int.TryParse(strNumbers[strNumbers.Length - 1], out face.Nnorm))
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            faces.Add(face);
                        }
                    }
                }
                // Reached after a normal end of file or an early break on a bad coordinate. In
                // both cases the lists read so far are wrapped.
                verticesAndFacesOfAnObj = new VerticesAndFacesOfAnObj(vertices, faces, normals);
            }
            catch (IOException)
            {
                verticesAndFacesOfAnObj = null;
                return;
            }
        }
    }
    /// <summary>
    /// One polygon: listFV holds zero-based vertex indices in file order, and SetFace receives
    /// their count and a copy as an array.
    /// </summary>
    public class Face
    {
        public List<int> listFV = new List<int>();
        public int Nnorm = 0;
    }
    /// <summary>
    /// Holds the three lists by reference, as they were built by OBJ_Read.
    /// </summary>
    public class VerticesAndFacesOfAnObj
    {
        public List<Point3D> Vertices;
        public List<Face> Faces;
        public List<Point3D> Normals;
        public VerticesAndFacesOfAnObj(List<Point3D> vertices, List<Face> faces, List<Point3D> normals)
        {
            Vertices = vertices;
            Faces = faces;
            Normals = normals;
        }
    }

}
