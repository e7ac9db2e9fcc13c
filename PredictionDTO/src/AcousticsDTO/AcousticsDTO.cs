using Common.Mechanics;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Interfaces;
using PredictionDTO.Mechanics;
using PredictionDTO.Ucf;
using Utilities;

namespace PredictionDTO.AcousticsDTO
{
    /// <summary>
    /// Snapshot of mute states kept so they can be put back once solo ends; every map starts empty,
    /// never null.
    /// </summary>
    public class PreSoloMuteModel
    {
        /// <summary>
        /// this Dictionary holds the state for each group.
        /// Key is Group ID, Value -> the state of the group's mute button
        /// </summary>
        public Dictionary<string, ButtonState> GroupsState { get; set; } = new Dictionary<string, ButtonState>();

        /// <summary>
        /// this Dictionary holds the state for each array.
        /// Key is array ID, Value -> the state of the array's mute button
        /// </summary>
        public Dictionary<string, ButtonState> ArraysState { get; set; } = new Dictionary<string, ButtonState>();

        /// <summary>
        /// this Dictionary holds the state for each cabinet.
        /// Key1 is array ID
        /// Key2 is cabinet ID
        /// Value (bool) -> true if cabinet's mute button needs to be clicked, false otherwise
        /// </summary>
        public Dictionary<string, Dictionary<string, bool>> CabinetState { get; set; }
            = new Dictionary<string, Dictionary<string, bool>>();
    }

    /// <summary>
    /// Represents single array markers that specify receivers locations
    /// </summary>
    public class MarkersDTO : ICloneable
    {
        /// <summary>
        /// ID of the system group array
        /// </summary>
        public string SystemGroupArrayID { get; set; }
        /// <summary>
        /// Points to calcute
        /// </summary>
        public List<Receiver> Receivers { get; set; } = new List<Receiver>();

        /// <summary>
        /// Deep copy: the receiver list is new and each receiver is cloned, so editing the copy
        /// leaves this instance's probes unchanged.
        /// </summary>
        public object Clone()
        {
            MarkersDTO markers = new MarkersDTO();

            markers.SystemGroupArrayID = this.SystemGroupArrayID;

            // Throws if Receivers has been set to null, for example by a payload that carries an
            // explicit null.
            this.Receivers.ForEach(receiver =>
            {
                markers.Receivers.Add((Receiver)receiver.Clone());
            });

            return markers;
        }

    }

    /// <summary>
    /// A listening probe; two receivers count as equal when their IDs match, whatever their
    /// position or flags.
    /// </summary>
    public class Receiver : ReceiverACE, ICloneable
    {
        /// <summary>
        /// if true acoustic receiver calc will be performed, if false will not be calculated
        /// </summary>
        public bool IsEnabled { get; set; }
        [JsonProperty("planeId")]
        public string PlaneId { get; set; }
        public double ImpR { get; set; }
        public bool IsProbeBelongsToOffAxisPlane { get; set; }
        public bool IsOffAxisPositive { get; set; }


        /// <summary>
        /// Shallow copy; every member is a value type or a string, so the copy shares nothing
        /// mutable.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Equality uses ID only, so a moved probe still matches its earlier copy in lists and hash
        /// sets.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var receiver = obj as Receiver;
            if (receiver == null)
                return false;

            // Two receivers with null IDs also compare equal.
            if (this.ID == receiver.ID)
                return true;

            return false;
        }

        /// <summary>
        /// Kept consistent with Equals; throws when ID is null, so a receiver needs an ID before it
        /// goes into a hash set or dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }
    }

    /// <summary>
    /// Position-only probe form that is sent for calculation, without the enable and plane flags.
    /// </summary>
    public class ReceiverACE
    {
        [JsonProperty("id")]
        public string ID { get; set; }

        public double ImpX { get; set; }
        public double ImpY { get; set; }
        public double ImpZ { get; set; }
    }

    /// <summary>
    /// Values start at 1, so a default of 0 matches no weighting.
    /// </summary>
    public enum Weighted
    {
        ZUnweighted = 1,
        CWeighted = 2,
        AWeighted = 3
    }

    /// <summary>
    /// Probe request; it inherits the arrays, planes and project settings from QuickSPLData.
    /// </summary>
    public class ProbesInputACE : QuickSPLData
    {
        public List<ReceiverACE> Receivers { get; set; }
        /// <summary>
        /// enum that holds if and how to update acoustic 2d probes in coverage calculations
        /// </summary>
        public Acoustic2DData Acoustic2DData { get; set; }
        public bool IsProbesDataNeeded { get; set; }
        public List<Acoustic2DPlaneFromAce> Planes2D { get; set; }
    }

    /// <summary>
    /// Bit flags: DrawAll is DrawRays | DrawPlanesOffAxis (1 | 2 = 3), so test single bits rather
    /// than comparing for equality.
    /// </summary>
    public enum Acoustic2DData
    {
        NoRedraw = 0,
        DrawRays = 1 << 0,
        DrawPlanesOffAxis = 1 << 1,
        DrawAll = DrawRays | DrawPlanesOffAxis,
        SoundField, Available, NeedReCalculation, Null, BeamWidth, SPL_SPREAD, Location, Aiming, ChangedWithoutSPL, Plane, MoveProbePointsClearInspect2DSpl, Inspect2DSpl, ClearInspect2DSpl, Magnitude, ClearAll, ReceiversHit, Line, RemoveProbes, GeometryChanged, CabinetCoordinates, CombinedSPLAndMaxPressure
    }

    /// <summary>
    /// F stays null until a response fills it; check it before use.
    /// </summary>
    public class ProbesACEResponse
    {
        /// <summary>
        /// Frequency axis for the values in FRF.
        /// </summary>
        public List<double> F { get; set; } = null;
        /// <summary>
        /// result holder - Key: object index, Value: Object SPL + main object delay samples.       
        /// </summary>     
        public Dictionary<string, List<double>> FRF { get; set; } = new Dictionary<string, List<double>>();
    }
    /// <summary>
    /// Combines probe results with the 2D result and the array load output in a single reply.
    /// </summary>
    public class NewProbesAceResponse
    {
        public ProbesACEResponse ProbesACEResponse { get; set; }
        public Acoustic2DAceResponse Acoustic2DAceResponse { get; set; }
        public NewLoadArraysAceOutput NewLoadArraysAceOutput { get; set; }
    }

    public class AcousticHideShowRequestDTO
    {

        public List<string> SystemGroupIDs { get; set; } = new List<string>();

        public List<string> SystemGroupArrayIDs { get; set; } = new List<string>();

        /// <summary>
        /// each system group that its ID is in 'SystemGroupIDs' property will change its hide state according to this value.
        /// </summary>
        public bool State { get; set; }

    }

    /// <summary>
    /// Only arrays whose state is reported appear here; a missing key means no change.
    /// </summary>
    public class AcousticHideShowResponse
    {
        /// <summary>
        /// will hold status for each array. key -> array ID, value -> new requested hidden state for the array
        /// </summary>
        public Dictionary<string, bool> ArraysState { get; set; } = new Dictionary<string, bool>();
    }
    /// <summary>
    /// Solo is a plain on or off per group and array, while mute carries a full ButtonState.
    /// </summary>
    public class SoloResponse
    {
        public Dictionary<string, bool> GroupSoloState { get; set; } = new Dictionary<string, bool>();
        public Dictionary<string, bool> ArraySoloState { get; set; } = new Dictionary<string, bool>();
        public Dictionary<string, ButtonState> GroupMuteState { get; set; } = new Dictionary<string, ButtonState>();
        public Dictionary<string, ButtonState> ArrayMuteState { get; set; } = new Dictionary<string, ButtonState>();
    }

    public class ImpactPoint
    {
        public double ImpX { get; set; }
        public double ImpY { get; set; }
        public double ImpZ { get; set; }
    }
    /// <summary>
    /// SPL is nullable, so a point may come back without a level.
    /// </summary>
    public class SPLImpactPoint : ImpactPoint
    {
        public double? SPL { get; set; }
        /// <summary>
        /// The attribute sits above the doc comment, which therefore is not tied to Normal in
        /// generated docs.
        /// </summary>
        [JsonProperty("normal")]
        /// <summary>
        /// normal array
        /// </summary>
        public List<double> Normal { get; set; }
    }

    public class OnAxisImpactPoint : ImpactPoint
    {
        public double PosX { get; set; }//ON AXIS Center
        public double PosY { get; set; }//ON AXIS Center
        public double PosZ { get; set; }//ON AXIS Center

        /// <summary>
        /// Despite the name and its bool-like look, this holds a pixel count and not a flag.
        /// </summary>
        [JsonProperty("isImpact")]
        /// <summary>
        /// pixel count for on axis threshold in acoustic 2d result
        /// </summary>
        public int IsImpact { get; set; }
    }

    public class CoveragePlane
    {
        public List<double> Corners { get; set; }
        public List<double> Normal { get; set; }
        public List<int> Triangulation { get; set; }
    }

    public class ImpactPointsACEResponse
    {
        /// <summary>
        /// The JSON names are fixed by the wire format; renaming the C# properties is safe, but
        /// changing these strings breaks parsing.
        /// </summary>
        [JsonProperty("imp_p")]
        public List<SPLImpactPoint> SPLImapactPoints { get; set; } = new List<SPLImpactPoint>();

        [JsonProperty("onaxis_imp_p")]
        public List<OnAxisImpactPoint> OnAxisImapctPoints { get; set; } = new List<OnAxisImpactPoint>();

        [JsonProperty("arrayID")]
        public string ArrayID { get; set; }

        [JsonProperty("maxSPL")]
        public double MaxSpl { get; set; }

        [JsonProperty("covPlanes")]
        public List<CoveragePlane> CoveragePlanes { get; set; }
    }
    public class NewQuickSplAceResponse
    {
        public List<ImpactPointsACEResponse> ImpactPoints { get; set; }
        public List<NewLoadArraysAceOutput> NewLoadArraysAceOutput { get; set; }
    }
    public class QuickSPLData
    {
        public List<NewACEArrayDTO> Arrays { get; set; }
        public List<PredictionDTO.GCFThreeJS.Plane> Planes { get; set; }
        public PredictionDTO.Settings.ProjectSettingsACE ProjectData { get; set; }
    }

    public enum CabinetOperationType
    {
        Mute = 0,//mute
        Solo = 1 //solo
    }

    public enum SystemGroupOperationType
    {
        Mute = 0,//mute
        Hide = 1//hide
    }

    public class SPLMappingDTO
    {
        /// <summary>
        /// is the spl mapping on
        /// </summary>
        public bool IsMapped { get; set; }
        /// <summary>
        /// active mode: groups\arrays\cabinets
        /// </summary>
        public string ActiveMode { get; set; }
        /// <summary>
        /// active panel: weighted\mapping
        /// </summary>
        public string ActivePanel { get; set; }
        /// <summary>
        /// is ray shadowing is on
        /// </summary>
        public bool RayShadowing { get; set; }
    }
    /// <summary>
    /// Results are split into on-axis and positive and negative off-axis lists; all three start
    /// empty, not null.
    /// </summary>
    public class NewSplOdAceResponse
    {
        public List<SplvsDistanceAceResponse> SplOdAceResponse { get; set; } = new List<SplvsDistanceAceResponse>();
        public List<SplvsDistanceAceResponse> SplOdAceResponseOffAxisPositive { get; set; } = new List<SplvsDistanceAceResponse>();
        public List<SplvsDistanceAceResponse> SplOdAceResponseOffAxisNegative { get; set; } = new List<SplvsDistanceAceResponse>();
        public NewLoadArraysAceOutput NewLoadArraysAceOutput { get; set; }
        public Acoustic2DAceResponse Acoustic2DAceResponse { get; set; }
    }

    public class SplvsDistanceAceResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; } // generated Id by ACE
        /// <summary>
        /// A double holds the enum value, so compare it after conversion to an integer.
        /// </summary>
        public double Type { get; set; } // equal to the referenceType enum, holds what kind of plane it is.
        [JsonProperty("frequency")]
        public double? Frequency { get; set; }
        [JsonProperty("p2D")]
        public List<PlaneListeners> P2D { get; set; }
    }

    public class PlaneListeners
    {
        [JsonProperty("id")]
        public string Id { get; set; } // generated Id by ACE
        public List<double> SPL { get; set; }
        /// <summary>
        /// R and SPL are parallel lists: the index i of R pairs with the index i of SPL.
        /// </summary>
        [JsonProperty("r")]
        public List<double> R { get; set; }
    }

    public class SplOdResponseToFE
    {
        public List<SplvsDistanceAceResponse> SplOdAceResponse { get; set; }
        public List<SplvsDistanceAceResponse> SplOdAceResponseOffAxisPositive { get; set; }
        public List<SplvsDistanceAceResponse> SplOdAceResponseOffAxisNegative { get; set; }
    }

    /// <summary>
    /// Serialized names are camelCase, which does not match the SPLvsDistanceAceInput names for the
    /// same data.
    /// </summary>
    public class SPLvsDistanceSettingsBase
    {
        // The Frequency setting (Full Range Or Frequency)
        [JsonProperty("frequencyType")]
        public int FrequencyType { get; set; }
        [JsonProperty("minFrequency")]
        public double MinFrequency { get; set; } = 1000; // default 1000
        [JsonProperty("maxFrequency")]
        public double MaxFrequency { get; set; } = 12500; // default 12500
        [JsonProperty("systemGroupArrayId")]
        public string SystemGroupArrayId { get; set; }
    }

    /// <summary>
    /// Deep copy: each frequency entry is cloned, so changing the copy's entries leaves the source
    /// unchanged.
    /// </summary>
    public class SPLvsDistanceSettingsDTO : SPLvsDistanceSettingsBase, ICloneable
    {
        [JsonProperty("frequencies")]
        public List<SPLvsDistanceFrequency> Frequencies { get; set; } = new List<SPLvsDistanceFrequency>();


        /// <summary>
        /// Throws if Frequencies is null.
        /// </summary>
        public object Clone()
        {
            return new SPLvsDistanceSettingsDTO()
            {
                FrequencyType = this.FrequencyType,
                MinFrequency = this.MinFrequency,
                MaxFrequency = this.MaxFrequency,
                SystemGroupArrayId = this.SystemGroupArrayId,
                Frequencies = this.Frequencies.ConvertAll(x => (SPLvsDistanceFrequency)x.Clone())
            };
        }
    }

    public class SPLvsDistanceFrequency : ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; } // Generated Id by ACE
        [JsonProperty("value")]
        public double Value { get; set; }
        [JsonProperty("isEnabled")]
        public bool IsEnabled { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    // ACE:
    public class SPLvsDistanceAceInput
    {
        /// <summary>
        /// Maps the frequency type onto the SignalType field of the calculation input.
        /// </summary>
        [JsonProperty("SignalType")]
        public int FrequencyType { get; set; }// referenceType: 0 - Impulse, 1 - RangefinderFrequencyList... etc
        [JsonProperty("fmin")]
        public double MinFrequency { get; set; } // default is 1000
        [JsonProperty("fmax")]
        public double MaxFrequency { get; set; } // default 12500

        [JsonProperty("frequencies")]
        public List<double> Frequencies { get; set; } = new List<double>();

    }
    public class SuspensionPointsUpdateDTO
    {
        public string SystemGroupId { get; set; }
        public string SystemGroupArrayId { get; set; }
        public IList<MechanicalUnitOutput> FrameUnits { get; set; }
    }
    public class SystemGroupCollapseExpandRequestDTO
    {
        public IEnumerable<string> SystemGroupIDs { get; set; }
        public bool Value { get; set; }
    }
    public class SystemGroupLimitIndicationDTO
    {
        public Dictionary<string, ArrayLimitIndication> ArrayLimitState { get; set; } = new Dictionary<string, ArrayLimitIndication>();
        public Dictionary<string, bool> SystemGroupLimitState { get; set; } = new Dictionary<string, bool>();
    }
    /// <summary>
    /// Tooltip may be left null when there is no limit to report.
    /// </summary>
    public class ArrayLimitIndication
    {
        //the toggle button that is indicated in the RibbonPredictionBar.IsLimitIndicationOn property
        [JsonProperty("isLimitIndicationOn")]
        public bool IsLimitIndicationOn { get; set; }
        [JsonProperty("tooltip")]
        public LimitIndicationTooltip Tooltip { get; set; }
    }
    public class SystemGroupOperationRequestDTO
    {
        /// <summary>
        /// each system group and array that its ID is in 'SystemGroupIDs'/'SystemGroupArrayIDs' property, will change its states according to this value.
        /// </summary>
        public bool State { get; set; }
        public SystemGroupOperationType OperationType { get; set; }
        public List<string> SystemGroupIDs { get; set; } = new List<string>();
        public List<string> SystemGroupArrayIDs { get; set; } = new List<string>();
    }
    /// <summary>
    /// Group states use ButtonState while array states use bool, the same split that SoloResponse
    /// uses.
    /// </summary>
    public class SystemGroupOperationResponse
    {
        /// <summary>
        /// will hold status for each group. key -> group ID, value -> new requested state for the group
        /// </summary>
        public Dictionary<string, ButtonState> GroupsState { get; set; } = new Dictionary<string, ButtonState>();
        /// <summary>
        /// will hold status for each array. key -> array ID, value -> new requested state for the array
        /// </summary>
        public Dictionary<string, bool> ArraysState { get; set; } = new Dictionary<string, bool>();
    }
    public class TransformArraysDto
    {
        public string GeneratedLoudSpeakerId { get; set; }
        public double LoudSpeakerTopPosX { get; set; }
        public double LoudSpeakerTopPosY { get; set; }
        public double LoudSpeakerTopPosZ { get; set; }
        public double LoudSpeakerBottomPosX { get; set; }
        public double LoudSpeakerBottomPosY { get; set; }
        public double LoudSpeakerBottomPosZ { get; set; }
        public double Vangle { get; set; }
        public LoudSpeakerAiming LoudSpeakerAiming { get; set; } = new LoudSpeakerAiming();
    }
    /// <summary>
    /// Shallow copy: the Point3DModel corners are shared with the source, so changing one through
    /// the copy changes the original too.
    /// </summary>
    public class UnitsRelativeAcoustics : ICloneable
    {        
        public string UniqueMechanicalId { get; set; }   
        public string Id { get; set; }
        public string Type { get; set; }// equal to the productTypeEnum, holds what kind of elements are unit\hoist\clamp etc.
        public double PosX { get; set; }
        public double PosY { get; set; }
        public double PosZ { get; set; }
        public Common.Mechanics.Point3DModel FrontTop { get; set; }
        public Common.Mechanics.Point3DModel RearTop { get; set; }
        public Common.Mechanics.Point3DModel FrontBottom { get; set; }
        public Common.Mechanics.Point3DModel RearBottom { get; set; }
        /// <summary>
        /// The nullable centre stays null until it has been calculated.
        /// </summary>
        public float? AcousticalCenterX { get; set; }//the calculated center of cabinet.
        public float? AcousticalCenterY { get; set; }
        public float? AcousticalCenterZ { get; set; }
        public double VAngle { get; set; }
        public double HAngle { get; set; }
        public double RollAngle { get; set; }
        public double OffAxis { get; set; }
        public double OffAxisV { get; set; }
        public string Abc { get; set; }
        public int Cgroup { get; set; }
        public double Delay { get; set; }
        public double Gain { get; set; }
        public string Preset { get; set; }
        public int UnitType { get; set; } // equal to the productTypeEnum, holds what kind of elements are unit\hoist\clamp etc.
        public string ProductId { get; set; }
        public int Position { get; set; } 
        public string PinPosition { get; set; }
        public int AmpMode { get; set; }
        public int CGMode { get; set; }
        public int IsRear { get; set; } 
        public string ParentProductId { get; set; }
        public int Orientation { get; set; }
        public string LoudSpeakerSystemId { get; set; }

        public object Clone()
        {
            UnitsRelativeAcoustics unitsRelativeAcoustics = (UnitsRelativeAcoustics)this.MemberwiseClone();
            return unitsRelativeAcoustics;
        }
    }
    public class UnitsRelativeMechanical : ICloneable
    {        
        public string UniqueMechanicalId { get; set; }
        public string Id { get; set; }
        public string Type { get; set; }// equal to the productTypeEnum, holds what kind of elements are unit\hoist\clamp etc.
        public double PosX { get; set; }
        public double PosY { get; set; }
        public double PosZ { get; set; }
        public Common.Mechanics.Point3DModel FrontTop { get; set; }
        public Common.Mechanics.Point3DModel RearTop { get; set; }
        public Common.Mechanics.Point3DModel FrontBottom { get; set; }
        public Common.Mechanics.Point3DModel RearBottom { get; set; }
        public double VAngle { get; set; }
        public double HAngle { get; set; }
        public double RollAngle { get; set; }
        public string LoudSpeakerSystemId { get; set; }
        public int UnitType { get; set; } // equal to the productTypeEnum, holds what kind of elements are unit\hoist\clamp etc.
        public string ProductId { get; set; }
        public int Position { get; set; }
        public string PinPosition { get; set; }
        public string ParentProductId { get; set; }
        /// <summary>
        /// Shallow copy: the corner points are shared with the source.
        /// </summary>
        public object Clone()
        {
            UnitsRelativeMechanical unitsRelativeMechanical = (UnitsRelativeMechanical)this.MemberwiseClone();
            return unitsRelativeMechanical;
        }
    }
}
