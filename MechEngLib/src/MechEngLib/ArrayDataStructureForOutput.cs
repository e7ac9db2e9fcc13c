/*
 * Holds the output model of one array: ArrayOutput is built from an ArrayModel with one UnitOutput
 * slot per unit, using the acoustical subclass where ProductStore says so. FetchOutputData then
 * copies angles, pin-position labels, orientation, width, load limit and suspension points into
 * it. Frame hardware is appended as MechanicalUnitOutput or FrameSpecsForOutput entries, each
 * given a per-product running id and exposed through read-only views over private lists.
 * OtherDetails collects array-wide figures, rounding several on read and hiding invalid or
 * non-positive values. PointForOutput is the common point type, and its constructors reorder
 * coordinates when converting from Point3D or from a 2D point.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Utilities;
using static MechEngLib.ProductStore;
namespace MechEngLib
{
    /// <summary>
    /// Class , which holds array for output
    /// </summary>
    public class ArrayOutput
    {
        public uint array_id;
        public int? FrontPoint;
        public int? RearPoint;
        public UnitOutput[] units;
        /// <summary>
        /// Backing list for frameUnits, appended only by AddFrameUnits; the read-only wrapper made
        /// in the constructor shows every later addition.
        /// </summary>
        private List<MechanicalUnitOutput>? m_frameUnits;
        public ReadOnlyCollection<MechanicalUnitOutput> frameUnits
        {
            get; private set;
        }
        /// <summary>
        /// Left null by the constructor; it must be assigned before FetchOutputData runs, which
        /// writes Width and LoadLimit into it.
        /// </summary>
        public OtherDetails? otherDetails;
        public List<RiggingErrors> riggingErrors;
        public PointForOutput array_top = new(new Point3D(0, 0, 0));
        /// <summary>
        /// Pin labels for VTX_V25 and VTX_S28 units, indexed by the unit's angle label cast to int;
        /// a label of 3.0 selects V25_Flown[3].
        /// </summary>
        private string[] V25_Flown = new string[] { "0 \\ 0", "2 \\ 0", "2 \\ 2", "4 \\ 2", "4 \\ 4", "6 \\ 4", "6 \\ 6", "8 \\ 6", "8 \\ 8", "10 \\ 8", "10 \\ 10" };
        /// <summary>
        /// Ground-stack labels for the V25/S28 unit at IndexOfFirst - 1 when a VT_4889 frame is
        /// used, indexed as computed in FetchOutputData.
        /// </summary>
        private string[] V25_GS = new string[] { "10 \\ 1hO", "8 \\ 1hO", "6 \\ 1hO", "4 \\ 1hO", "2 \\ 1hO", "0 \\ 1hO", "1h 0 \\ 1hO", "2h 0 \\ 1hO" };
        /// <summary>
        /// Allocates one slot per model unit in the order of unitsInArray, so units[i] matches
        /// unitsInArray[i] in FetchOutputData. Acoustical units get AcousticalUnitOutput, which
        /// stores pin labels and acoustical centres; the others get the base UnitOutput, whose
        /// setters do nothing, so their pin labels are dropped.
        /// </summary>
        public ArrayOutput(in ArrayModel arrayMdl)
        {
            array_id = arrayMdl.ArrayId;
            units = new UnitOutput[arrayMdl.NumberOfObjects];
            int i = 0;
            foreach (var item in arrayMdl.unitsInArray)
            {
                if(ProductStore.IsAcousticalUnit(item))
                {
                    units[i] = new AcousticalUnitOutput();
                }
                else
                {
                    units[i] = new UnitOutput();
                }
                i++;
            }
            m_frameUnits = new List<MechanicalUnitOutput>();
            frameUnits = m_frameUnits.AsReadOnly();
            riggingErrors = new List<RiggingErrors>();

        }

        /// <summary>
        /// Kept private, so outside code must build an instance from an ArrayModel.
        /// </summary>
        private ArrayOutput() { }

        public void AddFrameUnits(MechanicalUnitOutput frameUnit)
        {
            // Counts entries already holding this productId to number the new one: with two
            // existing entries of that product, the new id becomes productId_3. Any id set on the
            // unit beforehand is overwritten.
            int uniqueId = m_frameUnits.Count(eachItem => eachItem.productId==frameUnit.productId);
            frameUnit.id = frameUnit.productId + "_" + (uniqueId + 1);
            m_frameUnits.Add(frameUnit);
        }
        //method to fetch angle label for output JSON
        public void FetchOutputData(in ArrayModel arrayMdl)
        {
            // Declared outside the loop because the mixed ground-stack block below reuses i and
            // reads its value after its own loop ends.
            int i;
            float maxWidth = 0;
            for (i = 0; i < units.Length; i++)
            {

                units[i].AbsAngleInDeg = arrayMdl.unitsInArray[i].AngleAbsolute;
                // In flown arrays, unit 1 gets a label chosen by the product of arrayMdl.First
                // when it is a V25 or S28. Later V25/S28 units index V25_Flown. A VTX_V20 in
                // compression mode reports half a step less (label 4 becomes 3.5) unless unit 1 is
                // a VTX_V25_CS. Any other unit prints its numeric angle label.
                if (arrayMdl.IsFlown==true)
                {
                    if (i == 1 && (arrayMdl.unitsInArray[1].ProductId == "VTX_V25" || arrayMdl.unitsInArray[1].ProductId=="VTX_S28"))
                    {
                        if (arrayMdl.First.ProductId == "NO_FRAME")
                            units[i].SetPinPosition("0");
                        else if (arrayMdl.First.ProductId == "VT_4889_AF" || arrayMdl.First.ProductId == "VT_4889_SF")
                        {
                            // With a VT_4889 frame, an S28 replaces the V25 label just set with
                            // its own.
                            units[i].SetPinPosition("1hO \\ 6");
                            if (arrayMdl.unitsInArray[1].ProductId == "VTX_S28")
                                units[i].SetPinPosition("1hO \\ 8");

                        }
                        else
                            units[i].SetPinPosition("Block \\ 10");
                    }
                    else if (arrayMdl.unitsInArray[i].ProductId == "VTX_V25" || arrayMdl.unitsInArray[i].ProductId == "VTX_S28")
                    {
                        // The cast truncates toward zero, so a label of 4.9 gives index 4.
                        int index_v25 = (int)arrayMdl.unitsInArray[i].AngleLabel;
                        units[i].SetPinPosition(V25_Flown[index_v25]);
                    }
                    else if (arrayMdl.unitsInArray[i].ProductId == "VTX_V20" && arrayMdl.unitsInArray[1].ProductId != "VTX_V25_CS" && 
                                            arrayMdl.suspendedModeType == CommonSgfEnums.ModeType.Compression)
                        units[i].SetPinPosition((arrayMdl.unitsInArray[i].AngleLabel-(float)(0.5)).ToString());
                        else
                        units[i].SetPinPosition(arrayMdl.unitsInArray[i].AngleLabel.ToString());
                }
                else
                {
                    // Ground-stacked arrays: the V25/S28 unit at IndexOfFirst - 1 takes its label
                    // from the frame's angle rather than its own.
                    if (i == (arrayMdl.IndexOfFirst-1) &&
                        (arrayMdl.unitsInArray[arrayMdl.IndexOfFirst - 1].ProductId=="VTX_V25" || (arrayMdl.unitsInArray[arrayMdl.IndexOfFirst - 1].ProductId== "VTX_S28")))
                    {
                        if (arrayMdl.First.ProductId == "VT_4889_AF" || arrayMdl.First.ProductId == "VT_4889_SF")
                        {
                            int index_v25;
                            // -10.5 and -8.5 map straight to indexes 7 and 6. Other labels use
                            // (int)(0.5 - label), so -3.5 gives 4 and -2 gives (int)2.5 = 2.
                            if(arrayMdl.First.AngleLabel==(float)(-10.5))
                                index_v25=7;
                            else if(arrayMdl.First.AngleLabel == (float)(-8.5))
                                index_v25 = 6;
                            else
                                index_v25 = (int)(0.5-arrayMdl.First.AngleLabel);
                            units[i].SetPinPosition(V25_GS[index_v25]);
                        }
                        else
                            units[i].SetPinPosition("10 \\ Block");
                    }
                    else if (arrayMdl.unitsInArray[i].ProductId == "VTX_V25" || arrayMdl.unitsInArray[i].ProductId == "VTX_S28")
                    {
                        int index_v25 = (int)arrayMdl.unitsInArray[i].AngleLabel;
                        units[i].SetPinPosition(V25_Flown[index_v25]);
                    }
                    else
                        units[i].SetPinPosition(arrayMdl.unitsInArray[i].AngleLabel.ToString());
                }
                // Orientation and width are handled for every unit, whichever pin-label branch was
                // taken.
                units[i].SetOrientation(ProductStore.GetUnitOrientation(arrayMdl.unitsInArray[i]));
                var eachWidth = ProductStore.GetWidth(arrayMdl.unitsInArray[i].ProductId);
                // maxWidth starts at 0, so an array with no units reports width 0.
                if (maxWidth < eachWidth)
                {
                    maxWidth = eachWidth;
                }
            }
            otherDetails.Width = maxWidth;
            // LoadLimit is only written for flown arrays; otherwise it keeps whatever value it
            // already holds.
            if (arrayMdl.IsFlown)
            {
                otherDetails.LoadLimit = ProductStore.GetSuspensionPointsLimitForLimitGauge(arrayMdl.First);
            }
            // Runs after the main loop and overwrites labels it set. When the unit at
            // IndexOfFirstNonSubWoofer + 1 is a VTX_V20_BP, each earlier unit takes its
            // successor's label, and that BP unit gets "0". For IndexOfFirstNonSubWoofer 2: units
            // 0 and 1 take the labels of units 1 and 2, unit 2 takes unit 3's label plus 15, and
            // unit 3 gets "0".
            if(arrayMdl.Last.ProductId=="VTX_V20" && arrayMdl.IsMixedGroundStack)
            {
                int count = arrayMdl.IndexOfFirstNonSubWoofer + 1;
                if(arrayMdl[count].ProductId=="VTX_V20_BP")
                {
                    for(i=0;i<arrayMdl.IndexOfFirstNonSubWoofer;i++)
                    {
                        units[i].SetPinPosition(arrayMdl.unitsInArray[i+1].AngleLabel.ToString());
                    }
                    // After the loop, i equals IndexOfFirstNonSubWoofer, so i + 1 is count. A
                    // label of -3 gives 12, which is reported as 12.5.
                    float anglelabel=arrayMdl.unitsInArray[i+1].AngleLabel+(float)15.0;
                    if(anglelabel==12)
                        anglelabel=(float)12.5;
                    units[i].SetPinPosition(anglelabel.ToString());
                    units[count].SetPinPosition("0");
                }
                

            }
            // Without suspension points, FrontPoint and RearPoint stay null.
            if(arrayMdl.suspensionPoints!=null)
            {
                FrontPoint=arrayMdl.suspensionPoints.GetFrontPoint();
                RearPoint=arrayMdl.suspensionPoints.GetRearPoint();
            }
        }
        //operator overloading for index
        public UnitOutput this[int index]
        {
            get
            {
                // An index outside units throws IndexOutOfRangeException, as any array access
                // does.
                return units[index];
            }
        }
    }

    /// <summary>
    /// Pairs an id with an integer span; the array reference is stored as passed.
    /// </summary>
    public class RiggingPointSpan
    {
        public string id;
        public int[] span;
        public RiggingPointSpan(string id, int[] span) {
            this.id = id;
            this.span = span;
        }
    }
    /// <summary>
    /// Frame rigging data: optional front and rear spans plus rigging-point specs numbered per
    /// product.
    /// </summary>
    public class ArrayFrameDetails
    {
        public RiggingPointSpan? FrontPoint;
        public RiggingPointSpan? RearPoint;
        private List<FrameSpecsForOutput>? m_riggingPoints;
        public ReadOnlyCollection<FrameSpecsForOutput> riggingPoints
        {
            get; private set;
        }
        /// <summary>
        /// Both constructors call this first, so riggingPoints is never null and reflects every
        /// later addition to the private list.
        /// </summary>
        private void init()
        {
            m_riggingPoints = new List<FrameSpecsForOutput>();
            riggingPoints = m_riggingPoints.AsReadOnly();
        }
        public ArrayFrameDetails()
        {
            init();
        }
        public ArrayFrameDetails(RiggingPointSpan frontPointSpan, RiggingPointSpan rearPointSpan)
        {
            init();
            FrontPoint = frontPointSpan;
            RearPoint = rearPointSpan;
        }

        public void AddFrameSpecs(FrameSpecsForOutput frameUnit)
        {
            // Uses the same per-product numbering as ArrayOutput.AddFrameUnits: the third spec of
            // one product gets productId_3.
            int uniqueId = m_riggingPoints.Count(eachItem => eachItem.productId == frameUnit.productId);
            frameUnit.id = frameUnit.productId + "_" + (uniqueId+1);
            m_riggingPoints.Add(frameUnit);
        }
    }
    /// <summary>
    /// Array-wide figures. Only the ArrayType constructor, given DistributedSubwooferArray, creates
    /// the view-point map. The _UnitType constructor sets the frame type and leaves viewPoints
    /// null.
    /// </summary>
    public class OtherDetails
    {
        public int[]? angleLabelsForRigging;
        public _UnitType SuspensionFrameType;
        public float? PreferredSuspensionAngle;
        public float? Z_EndOfArray;
        private float m_TotalWeight;
        private float? m_FrontLoad;
        private float? m_RearLoad;
        private float m_AttachmentSpan;
        private float m_ArrayDepth;
        private float m_ArrayHeight;
        private float m_MinPullBackLoad;
        private PointForOutput? m_ArrayCoG;

        public float TotalWeight
        {
            get => m_TotalWeight;
            set
            {
                m_TotalWeight = value;
            }
        }
        public float? FrontLoad
        {
            get
            {
                // Null when unset or infinite. Otherwise the value is rounded with Math.Round's
                // default to-even rule, so 312.6 gives 313 and 312.5 gives 312.
                return m_FrontLoad.HasValue == true && double.IsInfinity(m_FrontLoad.Value) == false ?
                                                        (float)(Math.Round(m_FrontLoad.Value)) : null;
            }
            set
            {
                // Zero, negative and null values are ignored, and the previous value stays.
                if (value > 0)
                {
                    m_FrontLoad = value;
                }
            }
        }
        public float? RearLoad
        {
            get
            {

                // The stored rear load only decides whether a value is returned. The figure itself
                // is TotalWeight minus the rounded FrontLoad, so a weight of 500 with a front load
                // of 312.6 gives 187, and the result is null when FrontLoad is null.
                return m_RearLoad.HasValue == true && double.IsInfinity(m_RearLoad.Value) == false ?
                                                        (TotalWeight - FrontLoad) : null;
            }
            set
            {
                if (value > 0)
                {
                    m_RearLoad = value;
                }
            }
        }
        public PointForOutput LHPoint = null;
        public float Width = 0;
        public float LoadLimit;
        /// <summary>
        /// Stored as given; reads pass through MathHelper.Round with 4, as do ArrayDepth,
        /// ArrayHeight and MinPullBackLoad below.
        /// </summary>
        public float AttachmentSpan { get => MathHelper.Round(m_AttachmentSpan, 4); 
                                                set => m_AttachmentSpan = value; }
        public float ArrayDepth
        {
            get => MathHelper.Round(m_ArrayDepth, 4);
            set => m_ArrayDepth = value;
        }
        public float ArrayHeight { get => MathHelper.Round(m_ArrayHeight, 4);
                                            set => m_ArrayHeight = value; }

        public float MinPullBackLoad
        {
            get => MathHelper.Round(m_MinPullBackLoad, 4);
            set => m_MinPullBackLoad = value;
        }

        public PointForOutput ArrayCoG
        {
            // A stored point with any NaN coordinate reads as null, and a null point stays null.
            get => m_ArrayCoG?.IsValid() == false ? null : m_ArrayCoG;
            set => m_ArrayCoG = value;
        }
        public string ext_bar_position = string.Empty;
        public string SafetyFactorString = string.Empty;
        public List<PointForOutput> TT_Points = new List<PointForOutput>();
        public bool status = true;
        public bool MechanicalInterference = true;
        /// <summary>
        /// Keyed first by view, then by container id.
        /// </summary>
        private Dictionary<_View, Dictionary<uint, ContainerEdge>>? m_viewPoints;
        public Dictionary<_View, Dictionary<uint, ContainerEdge>>? viewPoints
        {
            get { return m_viewPoints; }
        }

        //constructor to create object with type as the data variable
        public OtherDetails(_UnitType suspensionType)
        {
            SuspensionFrameType = suspensionType;
        }

        
        public OtherDetails(CommonSgfEnums.ArrayType arrayType)
        {
            if (arrayType==CommonSgfEnums.ArrayType.DistributedSubwooferArray)
                m_viewPoints=new Dictionary<_View, Dictionary<uint, ContainerEdge>>();
        }

        /// <summary>
        /// Inserts or replaces the edges for one container within a view, so a second call with the
        /// same view and container id overwrites the first. It needs the map created by the
        /// DistributedSubwooferArray constructor.
        /// </summary>
        public void AddViewPoints(_View view, ContainerEdge edgesOfAContainer)
        {
            if(m_viewPoints.ContainsKey(view))
            {
                if (m_viewPoints[view].ContainsKey(edgesOfAContainer.GetContainerId()))
                {
                    m_viewPoints[view][edgesOfAContainer.GetContainerId()] = edgesOfAContainer;
                }
                else
                    m_viewPoints[view].Add(edgesOfAContainer.GetContainerId(), edgesOfAContainer);
            }
            else
                m_viewPoints.Add(view,new Dictionary<uint, ContainerEdge> { { edgesOfAContainer.GetContainerId(), edgesOfAContainer } });
            
        }
    }
    /// <summary>
    /// Output record for one unit. The base class ignores pin labels, orientation and acoustical
    /// centres; the subclasses below override those setters to store them.
    /// </summary>
    public class UnitOutput
    {
        public PointForOutput? adjustedPosition;
        public float AngleForUnitInDeg;
        public float AbsAngleInDeg;
        public int Orientation;
        protected Point3D? m_Position = null ;// in mm
        public PointForOutput position
        {
            // Builds a new PointForOutput on each read, so changing the returned point does not
            // touch m_Position.
            get => new(m_Position);
        }
        protected Point3D m_FrontTopTTPoint = new(new System.Drawing.PointF(), 0);
        protected Point3D m_RearTopTTPoint = new(new System.Drawing.PointF(), 0);
        protected Point3D m_FrontBottomTTPoint = new(new System.Drawing.PointF(), 0);
        protected Point3D m_RearBottomTTPoint = new(new System.Drawing.PointF(), 0);
        /// <summary>
        /// Each corner getter wraps its stored point in a new PointForOutput.
        /// </summary>
        public PointForOutput TT_Point_FT
        {
            get => new(m_FrontTopTTPoint);
        }
        public PointForOutput TT_Point_RT
        {
            get => new(m_RearTopTTPoint);
        }
        public PointForOutput TT_Point_FB
        {
            get => new(m_FrontBottomTTPoint);
        }
        public PointForOutput TT_Point_RB
        {
            get => new(m_RearBottomTTPoint);
        }

        public UnitOutput(int orientation, Point3D position, float absAngleInDeg) 
        {
            Orientation = orientation;
            m_Position = position;
            AbsAngleInDeg = absAngleInDeg;
        }
        //constructor to create object without initialising values
        public UnitOutput() { }

        public virtual void SetPinPosition(string pinPosition) { }
        public virtual void SetOrientation(_Orientation unitOrientation) { }
        public virtual void SetAcousticalCenter(System.Drawing.PointF acousticalCenter) { }
        public virtual void SetAcousticalCenter(System.Drawing.PointF acousticalCenter,Point3D Offset) { }
        public virtual void SetAcousticalCenter3D(float X,float Y,float Z) { }
        /// <summary>
        /// Base units have no acoustical centre and return a fresh point built from an empty
        /// PointF.
        /// </summary>
        public virtual Point3D GetAcousticalCenter() { return new Point3D(new System.Drawing.PointF(), 0); }

        protected void SetOrientation(_Orientation unitOrientation,_Orientation defaultOrientationForUnitType)
        {
            // 1 marks a unit turned away from its type's default, and 0 a unit in the default; a
            // mechanical unit set to FRONT gets 1 because its default is REAR.
            Orientation = unitOrientation != defaultOrientationForUnitType ? 1 : 0;
        }

        public Point3D GetPosition() { return m_Position; }
        /// <summary>
        /// Returns the field by reference, so a caller can replace or modify the stored position in
        /// place.
        /// </summary>
        public ref Point3D GetToSetPosition() { return ref m_Position; }
        public void SetPosition(System.Drawing.PointF pointF) { m_Position = new Point3D(pointF, 0); }

        public void SetTTPoints(System.Drawing.PointF pointFT,System.Drawing.PointF pointFB, System.Drawing.PointF pointRT,
                                System.Drawing.PointF pointRB,Point3D Offset)
        {
            // Each 2D X becomes X and each 2D Y becomes Z, with Y = 0; the same offset is then
            // applied to all four corners.
            m_FrontTopTTPoint = new Point3D(pointFT.X, 0, pointFT.Y);
            m_FrontTopTTPoint.Offset3D(Offset);
            m_FrontBottomTTPoint = new Point3D(pointFB.X, 0, pointFB.Y);
            m_FrontBottomTTPoint.Offset3D(Offset);
            m_RearTopTTPoint = new Point3D(pointRT.X, 0, pointRT.Y);
            m_RearTopTTPoint.Offset3D(Offset);
            m_RearBottomTTPoint = new Point3D(pointRB.X, 0, pointRB.Y);
            m_RearBottomTTPoint.Offset3D(Offset);

        }
        public void SetAdjustedPosition(System.Drawing.PointF pointF) { adjustedPosition = new PointForOutput(pointF); }
        public void SetPosition3D(Point3D point3D) { m_Position =point3D; }
    }
    /// <summary>
    /// Stores pin labels and acoustical centres; FRONT is the default orientation for these units.
    /// </summary>
    public class AcousticalUnitOutput : UnitOutput
    {
        public string? PinPosition;
        public PointForOutput? AcousticalCenter = null;
        public override void SetPinPosition(string pinPosition) { PinPosition = pinPosition; }
        public override void SetAcousticalCenter(System.Drawing.PointF acousticalCenter) { AcousticalCenter = new PointForOutput (acousticalCenter); }
        /// <summary>
        /// Lifts the 2D centre into 3D, applies the offset, then wraps the result for output.
        /// </summary>
        public override void SetAcousticalCenter(System.Drawing.PointF acousticalCenter, Point3D Offset) { Point3D temp_acousticalCenter = new(acousticalCenter, 0);
                                                                                                temp_acousticalCenter.Offset3D(Offset);
                                                                                                AcousticalCenter = new PointForOutput(temp_acousticalCenter);
                                                                                                }
        public override void SetAcousticalCenter3D(float X, float Y, float Z) { AcousticalCenter =new PointForOutput(new Point3D(X,Y,Z)); }

        /// <summary>
        /// Returns the stored centre, which stays null until one of the setters has run.
        /// </summary>
        public override Point3D GetAcousticalCenter() { return AcousticalCenter; }
        public override void SetOrientation(_Orientation unitOrientation) { SetOrientation(unitOrientation, _Orientation.FRONT); }
    }

    public class MechanicalUnitOutput : UnitOutput
    {
        /// <summary>
        /// Starts equal to productId; ArrayOutput.AddFrameUnits replaces it with a numbered id.
        /// </summary>
        public string? id;
        public PointForOutput CompressionLink;
        public string? productId;
        private List<PointForOutput>? m_cablePoints;
        public ReadOnlyCollection<PointForOutput> CablePoints
        {
            get; private set;
        }
        private List<SelectedPointsForOutput>? m_selectedPoints;
        //gives collection of list of point lists (like array of array with 2d points inside)
        public ReadOnlyCollection<SelectedPointsForOutput> highlightPoints
        {
            get; private set;
        }
        /// <summary>
        /// Shared by both constructors, so the read-only views exist before any point is added.
        /// </summary>
        private void init(string id)
        {
            this.id = id;
            productId = id;
            m_selectedPoints = new List<SelectedPointsForOutput>();
            highlightPoints = m_selectedPoints.AsReadOnly();
            m_cablePoints = new List<PointForOutput>();
            CablePoints = m_cablePoints.AsReadOnly();
        }
        public MechanicalUnitOutput(string id, int orientation, float angleInDeg, System.Drawing.PointF position):base(orientation, new Point3D(position, 0), angleInDeg)
        { init(id); }
        public MechanicalUnitOutput(string id, int orientation, float angleInDeg, Point3D position) : base(orientation, position,angleInDeg)
        { init(id); }

        public void SetCompressionLink(Point3D CompressionLinkPoint) 
        {
            // A null point leaves CompressionLink unchanged.
            if (CompressionLinkPoint != null)
            {
                CompressionLink = new PointForOutput(CompressionLinkPoint); 
            }
                
        }
        public void SetCompressionLink(System.Drawing.PointF CompressionLinkPoint) { CompressionLink = position;CompressionLink = new PointForOutput(CompressionLinkPoint); }
        /// <summary>
        /// Null sets are skipped. By default, every point in the set is shifted by this unit's
        /// position through ApplyOffSet before it is stored; passing false stores the points as
        /// given.
        /// </summary>
        public void AddHighlightPoints(SelectedPointsForOutput points, bool parentOffsetNeeded = true)
        {
            if (points != null)
            {
                if (parentOffsetNeeded)
                {
                    points.ApplyOffSet(position);
                }
                    
                m_selectedPoints.Add(points);
            }
        }

        public void SetCablePoint(Point3D cablePoint)
        {
            // Null points are skipped. Others are wrapped in a new PointForOutput, shifted in Y
            // and Z by this unit's position, and appended.
            if (cablePoint != null)
            {
                var temp = new PointForOutput(cablePoint);
                temp.OffsetYAndZ(position);
                m_cablePoints.Add(temp);
            }
                
        }

        public override void SetOrientation(_Orientation unitOrientation) { SetOrientation(unitOrientation, _Orientation.REAR); }
    }
    /// <summary>
    /// A radius plus a point list exposed read-only; both constructors create the list through
    /// init.
    /// </summary>
    public class SelectedPointsForOutput
    {
        public float radius;
        public bool VisualLinesNeeded;
        // using 3D points here because u can get 3d point from 2d point
        // so the lose of 2d information can be handled in conversion 
        // but if we use 2d point class, u will lose 3d information and it cannot be recovered

        private List<PointForOutput>? m_points;
        public ReadOnlyCollection<PointForOutput> points
        {
            get; private set;
        }
        
        public void SetRadius(float radius) { this.radius = radius; }
        /// <summary>
        /// Both Add overloads convert through the PointForOutput constructors, so their coordinate
        /// mapping applies.
        /// </summary>
        public void Add(System.Drawing.PointF point2D) { m_points.Add(new PointForOutput(point2D)); }
        public void Add(Point3D point3D) { m_points.Add(new PointForOutput(point3D)); }
        public SelectedPointsForOutput(float radius) { init(radius); }
        /// <summary>
        /// The default radius is 0.
        /// </summary>
        public SelectedPointsForOutput() { init(0);  }
        private void init(float radius) 
        {
            SetRadius(radius);
            m_points = new List<PointForOutput>();
            points = m_points.AsReadOnly();
        }

        /// <summary>
        /// Calls OffsetYAndZ on every stored point, passing the parent position.
        /// </summary>
        public void ApplyOffSet(PointForOutput parentUnit) { m_points.ForEach((PointForOutput eachPoint) => eachPoint.OffsetYAndZ(parentUnit)); }
        
    }
    /// <summary>
    /// Rigging spec for one frame product; points holds labelled positions and is null until
    /// assigned.
    /// </summary>
    public class FrameSpecsForOutput
    {
        public string? id;
        public string? productId;
        public float radius;
        public LabeledPointForOutput[]? points;// label and point3d structure

        /// <summary>
        /// id starts as productId; ArrayFrameDetails.AddFrameSpecs renumbers it.
        /// </summary>
        public FrameSpecsForOutput(string? productId)
        {
            id = productId;
            this.productId = productId;
        }
    }
    public class LabeledPointForOutput:PointForOutput
    {
        public string? label;

        public LabeledPointForOutput(string? label, Point3D xyz) : base(xyz)
        {
            this.label = label;
        }

        public LabeledPointForOutput(string? label, System.Drawing.PointF xz) : base(xz)
        {
            this.label = label;
        }
    }
    /// <summary>
    /// Converting from Point3D passes the source's Y first and X second to the base constructor.
    /// The copy constructor keeps the X, Y, Z order, and a 2D point passes 0, X, Y.
    /// </summary>
    public class PointForOutput : Point3D
    {
        public PointForOutput(Point3D xyz) : base(xyz.Y, xyz.X, xyz.Z) { }

        public PointForOutput(PointForOutput xyz) : base(xyz.X, xyz.Y, xyz.Z) { }
        public PointForOutput(System.Drawing.PointF xz) : base(0, xz.X, xz.Y) { }

        /// <summary>
        /// Only NaN makes a point invalid; infinite coordinates pass.
        /// </summary>
        public bool IsValid()
        {
            return !Double.IsNaN(Y) && !Double.IsNaN(Z) && !Double.IsNaN(X);
        }
    }
    /// <summary>
    /// The private constructor means no instance can be created outside the class.
    /// </summary>
    public class PointSourceOutput
    {
        //Currently not present in output JSON
        private PointSourceOutput() { }
    }
    /// <summary>
    /// Four corner points of one container, tagged with an id that is fixed at construction and
    /// used as the key in OtherDetails.AddViewPoints.
    /// </summary>
    public class ContainerEdge
    {
        public PointForOutput frontLeft;
        public PointForOutput frontRight;
        public PointForOutput rearLeft;
        public PointForOutput rearRight;
        readonly uint containerId;
        public ContainerEdge(uint containerId)
        {
            this.containerId = containerId;
        }
        public uint GetContainerId()
        {
            return containerId;
        }
    }
}
