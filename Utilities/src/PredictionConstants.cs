/*
 * Defines shared constant values: a nested PlaneType enumeration whose members carry
 * DescriptionAttribute text, a lookup from short event keys to display captions, and a long run of
 * string, char, integer and floating-point constants. The strings cover dotted event type names
 * (most under "prediction.geometry."), id and display-name prefixes, property keys, UI state and
 * message text, file extensions, relative paths and four-part project-file version stamps. There
 * are no methods and no control flow. Other code couples to this class only through these values,
 * so two names that hold equal text behave the same wherever they are compared.
 * EventTypeDisplayNames is the only static field built at run time; every other field is a
 * compile-time constant.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// Every field here except EventTypeDisplayNames is a const. C# copies const values into each
    /// consuming assembly when that assembly is compiled, so editing a value here does not reach an
    /// already built dependent until it is rebuilt.
    /// </summary>
    public static class PredictionConstants
    {
        /// <summary>
        /// Numbering is explicit from 0 to 4, so the integer stored or sent for a plane type does
        /// not shift if members are reordered. Multiple is 0 and is therefore also
        /// default(PlaneType), the value an unassigned field of this type holds. Casting an integer
        /// outside 0 to 4 still compiles and gives a PlaneType that matches no named member and has
        /// no Description.
        /// </summary>
        public enum PlaneType
        {
            /// <summary>
            /// Description text is metadata only. ToString() returns the member name, and the text
            /// is read through reflection, for example
            /// typeof(PlaneType).GetField("Multiple").GetCustomAttribute&lt;DescriptionAttribute&gt;().Description.
            /// Here each text equals its member name, so both routes give "Multiple" for value 0.
            /// </summary>
            [Description("Multiple")]
            Multiple = 0,

            [Description("Audience")]
            Audience = 1,

            [Description("Architectural")]
            Architectural = 2,

            [Description("Virtual")]
            Virtual = 3,

            // Image plane type
            [Description("Image")]
            Image = 4,
        }

        /// <summary>
        /// Each key equals the last dot-separated segment of an event type string declared below.
        /// For example, splitting IMPORTEVENTTYPE, "prediction.geometry.geometrydata", on
        /// DOTDELIMITER and taking the final piece gives "geometrydata", which maps to "Import".
        /// The dictionary uses the default ordinal, case-sensitive comparer, so "Paste" does not
        /// find "paste". The indexer throws KeyNotFoundException for an absent key, while
        /// TryGetValue returns false. Both throw ArgumentNullException for a null key. As a static
        /// field rather than a const, it is built once by the type initializer when the class is
        /// first used.
        /// </summary>
        public static Dictionary<string, string> EventTypeDisplayNames = new Dictionary<string, string>()
        {
            { "updatevertex", "Update vertex" },
            { "addnewvertex", "Add new vertex" },
            { "deletevertex", "Delete vertex" },
            { "transformplanes", "Transform planes" },
            { "updateplanes", "Update planes" },
            { "updatesplobj", "Update special object" },
            { "paste", "Paste" },
            { "pastehere", "Paste here" },
            { "geometrydata", "Import" },
            { "openproject", "Open project" },
        };

        public const string EmptyStatusMsg = "";
        public const string NORMAL_ID_PREFIX = "n_";
        public const string VERTEX_ID_PREFIX = "v";
        /// <summary>
        /// Both spans are literal character counts. New_VertexId_PlaneId_Span matches the
        /// one-character VERTEX_ID_PREFIX and PLANE_ID_PREFIX, and Old_VertexId_PlaneId_Span
        /// matches the two-character NORMAL_ID_PREFIX. Nothing in this class derives one from the
        /// other, so a prefix of a different length would not update them.
        /// </summary>
        public const int New_VertexId_PlaneId_Span = 1;
        public const int Old_VertexId_PlaneId_Span = 2;
        public const string TEMP_ID_PREFIX = "tmp_";
        /// <summary>
        /// TempIdSpan equals the four characters of TEMP_ID_PREFIX, so
        /// "tmp_12".Substring(TempIdSpan) yields "12". It is written as 4 rather than
        /// TEMP_ID_PREFIX.Length, so it does not follow a change to the prefix.
        /// </summary>
        public const int TempIdSpan = 4;
        public const string TEMP_LINEID_PREFIX = "templ_";
        public const string PLANE_ID_PREFIX = "p";
        public const string PLANE_NAME_PREFIX = "Plane";
        /// <summary>
        /// MASTER_GROUP_ID is GROUP_ID_PREFIX followed by 0, and the two tag ids below are
        /// TAG_ID_PREFIX followed by 0 and 1. All three are spelled out as literals, so
        /// StartsWith(TAG_ID_PREFIX) is true for both tag ids, yet a changed prefix would leave
        /// these ids as they are.
        /// </summary>
        public const string MASTER_GROUP_ID = "g_0";
        public const string MASTER_TAG_ID = "t_0";
        public const string UNTAGGED_TAG_ID = "t_1";
        public const string MASTER_Tag_NAME = "MasterTag";
        public const string UNTAGGED_TAG_NAME = "Untagged";
        public const string SPECIAL_GEOMETRY_ID_PREFIX = "splgm_";
        public const string TAG_ID_PREFIX = "t_";
        public const string GROUP_ID_PREFIX = "g_";
        public const string ARRAY_ID_PREFIX = "a_";
        public const string BLOCK_ID_PREDIX = "b_";
        public const string TEMP_BLOCKID_PREFIX = "tempb_";
        public const string ARRAY_NAME_PREFIX = "Array "; // Had to add a space after Array so that we get "Array 1", "Array 2"...
        public const string POINTSOURCE_NAME_PREFIX = "Point Source ";
        public const string PLANE_ASSET_TYPE = "Plane";
        public const string TEMPLATE_ASSET_TYPE = "Template";
        public const string SYSTEMGROUP_ASSET_TYPE = "SystemGroup";
        public const string ARRAY_ASSET_TYPE = "Array";
        public const string MULTIPLE_ASSET_TYPE = "Multiple";
        public const string LINESBLOCK_ASSET_TYPE = "LinesBlock";
        public const string COMMON_GEOMETRY_ASSET_TYPE = "CommonGeometry";
        /// <summary>
        /// GROUPNAME_PREFIX and GROUP_NAME_PREFIX hold the same text, so either one concatenated
        /// with 2 gives "Group 2", and the trailing space separates the number as ARRAY_NAME_PREFIX
        /// does. Because two consts share a value, one switch statement cannot use both as separate
        /// case labels; the compiler rejects duplicate cases.
        /// </summary>
        public const string GROUPNAME_PREFIX = "Group ";
        public const string TAGNAME_PREFIX = "Tag ";
        public const string FOLDERNAME_PREFIX = "Folder ";
        /// <summary>
        /// LISTENING_HEIGHT_SEATED is "Seated", while SITTING further down is "Sitting", so the two
        /// never compare equal. LISTENING_HEIGHT_STANDING and STANDING do share the text
        /// "Standing".
        /// </summary>
        public const string LISTENING_HEIGHT_SEATED = "Seated";
        public const string LISTENING_HEIGHT_STANDING = "Standing";
        public const string SYSTEMGROUP_ID_PREFIX = "sg_";
        public const string SYSTEMGROUP_NAME_PREFIX = "System Group ";
        public const string GROUP_NAME_PREFIX = "Group ";
        public const string NONE = "None";
        public const string UNITRELATIVE_ID_PREFIX = "uRel_";
        public const string UNIT = "Unit";
        public const string MECHANICALUNIT_ID_PREFIX = "mechunit_";
        public const string FRAMEUNIT_ID_PREFIX = "fu_";
        public const string CABLEPOINT_ID_PREFIX = "cp_";
        public const string FRAMESELECTEDPOINT_ID_PREFIX = "fhp_";
        /// <summary>
        /// Unit-related prefixes must differ in their leading characters to be told apart by
        /// StartsWith. "uRelM_5".StartsWith(UNITRELATIVE_ID_PREFIX) is false because the fifth
        /// character is 'M', not '_'. "uRel_5".StartsWith(UNITSACE_ID_PREFIX) is also false because
        /// its second character is 'R'.
        /// </summary>
        public const string UNITRELATIVEMECHANICAL_ID_PREFIX = "uRelM_";
        public const string ACOUSTICUNIT_ID_PREFIX = "acousticunit_";
        public const string UNITSACE_ID_PREFIX = "u_";
        public const string VENUE_DRAWING_ID_PREFIX = "vd_";
        public const string USERFILTER_NAME_PREFIX = "uf";
        public const string TDC_FILTER_NAME = "tdc";
        public const string AAC_FILTER_NAME = "aac";
        public const string ARRAY_LEVEL_FILTER = ""; // Leaving it blank as "al" is the name of "Array Level" SPL pressure filter
        public const string TEMP_UNIQUEMECHANICALID = "temp_umid";
        /// <summary>
        /// Each special-object id prefix here ends with an underscore. Each temporary counterpart
        /// below begins with "temp" and then one letter per kind: b, r, n and e.
        /// </summary>
        public const string BALCONY_SO_ID_PREFIX = "bso_";
        public const string REVOLUTION_SO_ID_PREFIX = "rso_";
        public const string NORMAL_SO_ID_PREFIX = "nso_";
        public const string EDGE_SO_ID_PREFIX = "e_";
        public const string TEMP_BALCONY_SO_ID_PREFIX = "tempb_";
        public const string TEMP_REVOLUTION_SO_ID_PREFIX = "tempr_";
        public const string TEMP_NORMAL_SO_ID_PREFIX = "tempn_";
        public const string TEMP_EDGE_SO_ID_PREFIX = "tempe_";
        /// <summary>
        /// These group-name prefixes have the same text as BALCONYSO_ASSET_TYPE,
        /// NORMALSO_ASSET_TYPE and REVOLUTIONSO_ASSET_TYPE further down. An equality test therefore
        /// cannot tell a group-name prefix from an asset type by value alone, and each pair cannot
        /// be separate case labels in one switch.
        /// </summary>
        public const string BALCONY_GROUPNAME_PREFIX = "Curved";
        public const string NORMAL_GROUPNAME_PREFIX = "Straight";
        public const string REVOLUTION_GROUPNAME_PREFIX = "Revolution";
        public const string COPY = " Copy"; // Indentation in UI is introduced only when Space is included
        public const string CREATE = "Create";
        public const string UPDATE = "Update";
        public const string CUT = "Cut";
        /// <summary>
        /// These temporary prefixes start with "tmp" like TEMP_ID_PREFIX but are not matched by it:
        /// "tmpp_3".StartsWith(TEMP_ID_PREFIX) is false because the fourth character is 'p', not
        /// '_'.
        /// </summary>
        public const string TEMP_PLANE_ID = "tmpp_";
        public const string TEMP_VERTEX_ID = "tmpv_";
        public const string TEMP_NORMAL_ID = "tmpn_";
        public const string TEMP_MATERIAL_ID = "tmpm_";

        // For a line property
        public const string LINE_COLOR = "lineColor";
        /// <summary>
        /// Corner keys are PascalCase while LINE_COLOR is camelCase. Ordinal comparison, the
        /// default for == and for Dictionary&lt;string, T&gt;, treats "corner1X" and "Corner1X" as
        /// different, so keys must keep the case written here.
        /// </summary>
        public const string LINE_CORNER1_X = "Corner1X";
        public const string LINE_CORNER1_Y = "Corner1Y";
        public const string LINE_CORNER1_Z = "Corner1Z";
        public const string LINE_CORNER2_X = "Corner2X";
        public const string LINE_CORNER2_Y = "Corner2Y";
        public const string LINE_CORNER2_Z = "Corner2Z";
        /// <summary>
        /// Both statuses are upper case, and string == is case-sensitive, so "Success" does not
        /// equal STATUS_SUCCESS.
        /// </summary>
        public const string STATUS_SUCCESS = "SUCCESS";
        public const string STATUS_FAILURE = "FAILURE";

        /// <summary>
        /// Event names under "prediction.geometry." split on DOTDELIMITER into exactly three
        /// pieces. For this one the pieces are "prediction", "geometry" and "updateplanes", and the
        /// last piece is what EventTypeDisplayNames is keyed on.
        /// </summary>
        public const string UPDATEPLANESEVENTTYPE = "prediction.geometry.updateplanes";
        public const string PENREQUESTEVENTTYPE = "prediction.geometry.penrequest";
        public const string REVERSEPLANESEVENTTYPE = "prediction.geometry.reverseplanes";
        public const string EXTRUDEPLANESEVENTTYPE = "prediction.geometry.extrudeplanes";
        public const string EXTRUDEREVERSEEVENTTYPE = "prediction.geometry.extrudereverseplanes";
        public const string ADDNEWVERTEXEVENTTYPE = "prediction.geometry.addnewvertex";
        public const string DELETEVERTEXEVENTTYPE = "prediction.geometry.deletevertex";
        public const string TRANSFORMPLANESEVENTTYPE = "prediction.geometry.transformplanes";
        public const string UPDATEVERTEXEVENTTYPE = "prediction.geometry.updatevertex";
        public const string DELETEPLANESEVENTTYPE = "prediction.geometry.deleteplanes";

        // SaveProjectTool
        public const string SAVEPROJECTEVENTTYPE = "prediction.geometry.saveproject";

        // OpenProjectTool
        public const string OPENPROJECTEVENTTYPE = "prediction.geometry.openproject";

        // EditSingleProjectTool
        public const string EDITPROJECTEVENTTYPE = "prediction.geometry.editproject";

        // RecentProjectsTool
        public const string RECENTPROJECTSEVENTTYPE = "prediction.geometry.recentprojects";
        public const string UPDATERECENTPROJECTEVENTTYPE = "prediction.geometry.updaterecentproject";
        public const string PROJECTDETAILSEVENTTYPE = "prediction.geometry.projectdetails";

        // UI Tree Grouping Event Type
        public const string GROUPINGEVENTTYPE = "prediction.geometry.grouping";

        // Failed Move Tree Items Event Type
        public const string FAILEDMOVETREEVIEWITEMS = "prediction.geometry.failedmovetreeviewitems";

        // Importing Event type
        public const string IMPORTEVENTTYPE = "prediction.geometry.geometrydata";

        // Special Object Event Types
        public const string SOCREATEEVENTTYPE = "prediction.geometry.createsplobj";
        /// <summary>
        /// SOUPDATEEVENTTYPE is the only special-object event whose last segment ("updatesplobj")
        /// has an entry in EventTypeDisplayNames. Create, delete, add-point and parent events have
        /// none, so a caption lookup for them needs TryGetValue rather than the indexer.
        /// </summary>
        public const string SOUPDATEEVENTTYPE = "prediction.geometry.updatesplobj";
        public const string SODELETEEVENTTYPE = "prediction.geometry.deletesplobj";
        public const string SOADDPOINTEVENTTYPE = "prediction.geometry.addpointsplobj";
        public const string SOUPDATEPARENT = "prediction.geometry.updateparentsplobj";
        public const string SOC2DDATA = "prediction.geometry.soc2ddata";
        /// <summary>
        /// "arrayCount" keeps an upper-case C, unlike most event names here. Matching is by exact
        /// text, so a lower-cased "arraycount" would not equal it.
        /// </summary>
        public const string ARRAYCOUNTEVENTTYPE = "prediction.geometry.arrayCount";

        public const string SYSTEMGROUPSYMMETRYCHANGED = "prediction.geometry.systemgroupsymmetrychanged";
        public const string SYSTEMGROUPCHANGED = "prediction.geometry.systemgroupchanged";

        public const string PASTEGROUPPOSITION = "prediction.geometry.pastegroupposition";

        // Prediction- VAPA
        public const string RELOADPROPERTIES = "prediction.geometry.reloadproperties";
        public const string RELOADARRAYPROPERTIES = "prediction.geometry.reloadarrayproperties";

        /// <summary>
        /// "paste" is also the start of the last segment of PASTEHEREEVENTTYPE,
        /// PASTEPOINTSEVENTTYPE and the state events below. A Contains("paste") or StartsWith test
        /// on the segment matches all of them; only an exact comparison with PASTEEVENTTYPE picks
        /// this one.
        /// </summary>
        public const string PASTEEVENTTYPE = "prediction.geometry.paste";
        public const string PASTEHEREEVENTTYPE = "prediction.geometry.pastehere";
        public const string PASTEPOINTSEVENTTYPE = "prediction.geometry.pastepoints";
        public const string PASTEPOINTSSTATEEVENTTYPE = "prediction.geometry.pastepointsoptionstate";
        public const string PASTESTATEEVENTTYPE = "prediction.geometry.pasteoptionstate";
        public const string DROPPEDARRAYINFOEVENTTYPE = "prediction.geometry.droppedarrayinfo";
        public const string GLOBALERRRORTRAY = "prediction.geometry.globalerrortray";
        public const string GLOBALERRRORTRAYCOUNT = "prediction.geometry.globalerrortraycount";
        public const string ADDSYSTEMGROUPEVENTTYPE = "prediction.geometry.addsystemgroup";

        public const string DUPLICATESYSTEMGROUPEVENTTYPE = "prediction.geometry.duplicatesystemgroup";

        public const string GETSYSTEMGROUPEVENTTYPE = "prediction.geometry.getsystemgroup";

        public const string SYSTEMGROUPORDEREVENTTYPE = "prediction.geometry.systemgrouporder";

        public const string SYSTEMGROUPMUTEOPERATION = "prediction.geometry.systemgroupmute";

        public const string SYSTEMGROUPHIDEOPERATION = "prediction.geometry.systemgrouphide";
        public const string SOLOANARRAY = "prediction.geometry.soloanarray";
        public const string SOLOGROUP = "prediction.geometry.sologroup";

        public const string CABINETMUTEOPERATION = "prediction.geometry.cabinetmute";
        public const string CABINETSOLOOPERATION = "prediction.geometry.cabinetsolo";
        public const string CABINETSMUTESOLOSTATECHANGE = "prediction.geometry.cabinetsmutesolostatechange";
        public const string CABINETCOLORCHANGED = "prediction.geometry.cabinetcolorchanged";

        /// <summary>
        /// This path uses forward slashes, while PREDICTIONEXEPATH uses a backslash, written as \\
        /// in source and one character at run time. Path.Combine inserts the platform separator
        /// between its arguments but does not rewrite separators already inside one.
        /// </summary>
        public const string INSTALLERBACKENDFOLDERPATH = "Venue Synthesis.app/Contents/Resources/Backend";

        /// <summary>
        /// Extensions keep their leading dot, the same form Path.GetExtension returns, so
        /// Path.GetExtension(name + PROJECTEXTENSION) == PROJECTEXTENSION. That comparison is
        /// case-sensitive unless a StringComparison such as OrdinalIgnoreCase is passed.
        /// </summary>
        public const string PROJECTEXTENSION = ".vsyn";

        public const string PREDICTIONEXEPATH = "Venue Synthesis\\Venue Synthesis.exe";
        public const string SYSTEMGROUPARRAYCHANGED = "prediction.geometry.systemgrouparraychanged";
        public const string SYSTEMGROUPARRAYSTRANSFORMED = "prediction.geometry.arraystransformed";
        public const string PLANEPROPERTIESUPDATED = "prediction.geometry.planepropertiesupdated";

        // Root settings dialog
        public const string UPDATESETTINGTYPE = "prediction.updatesetting";

        public const string CABINETANGLECHANGED = "prediction.geometry.cabinetanglechanged";

        /// <summary>
        /// PROJECTNAME and PROJECT_SHORTNAME hold identical text, so they compare equal and cannot
        /// both be case labels in one switch. APISERVERNAME is a separate value.
        /// </summary>
        public const string PROJECTNAME = "Venue Synthesis";
        public const string APISERVERNAME = "PredictionAPI";

        public const string PROJECT_SHORTNAME = "Venue Synthesis";

        // Undo Redo events
        public const string UNDOEVENTTYPE = "prediction.geometry.undo";

        public const string REDOEVENTTYPE = "prediction.geometry.redo";

        public const string UNDOREDOCUSTOMEVENTTYPE = "prediction.geometry.undoredocustom";

        public const string UNDOREDOENABLEDSTATE = "prediction.geometry.undoredoenabledstate";

        public const string VENUEDETAILSEVENTTYPE = "prediction.geometry.venuedetails";
        public const string ARRAYSDETAILSEVENTTYPE = "prediction.geometry.arraysdetails";
        public const string LOADARRAYEVENTTYPE = "prediction.geometry.loadarray";

        public const string ARRAYTEMPLATEDETAILSEVENTTYPE = "prediction.geometry.arraytemplatedetails";

        public const string SETTINGSDETAILSEVENTTYPE = "prediction.geometry.settingsdetails";

        public const string BOUNDARYPLANEEVENTTYPE = "prediction.geometry.boundaryplane";
        public const string LIMITINDICATIONEVENTTYPE = "prediction.geometry.limitindication";
        public const string QUICKSPLEVENTTYPE = "prediction.geometry.quickspldata";
        public const string COVERAGESPLEVENTTYPE = "prediction.geometry.coveragespldata";
        public const string DIRECTSPLEVENTTYPE = "prediction.geometry.directspldata";
        public const string DELAYSPREADEVENTTYPE = "prediction.geometry.delayspreaddata";
        public const string MELDAVEL2DMAPPINGDATA = "prediction.geometry.meldavel2dmappingdata";
        public const string DELAYOPTIMIZERDATAEVENTTYPE = "prediction.geometry.delayoptimizerdata";
        public const string PROGRESS = "prediction.geometry.progress";
        /// <summary>
        /// "clearboundaryPlanes" has an upper-case P in its last segment, so it must be sent and
        /// matched with that exact casing.
        /// </summary>
        public const string CLEARBOUNDARYPLANES = "prediction.geometry.clearboundaryPlanes";
        public const string CLEARQUICKSPL = "prediction.geometry.clearquickspl";
        public const string CLEARDIRECTSPL = "prediction.geometry.cleardirectspl";
        public const string CLEARDELAYSPREAD = "prediction.geometry.cleardelayspread";
        public const string CLEAR3DSPLNONQSPL = "prediction.geometry.clear3dnonqspl";
        public const string CLEAR3DSPL = "prediction.geometry.clear3dspl";
        public const string CLEAR2DSPL = "prediction.geometry.clear2dspl";
        public const string CLEARDSW2DMAPPING = "prediction.geometry.cleardsw2dmapping";
        public const string CLEARDELAYOPTIMIZER = "prediction.geometry.cleardelayoptimizer";
        public const string INITIATEDIRECTSPL = "prediction.geometry.initiatedirectspl";
        public const string INITIATEDELAYSPREAD = "prediction.geometry.initiatedelayspread";
        public const string INITIATEDSW2DMAPPING = "prediction.geometry.initiatedsw2dmapping";
        public const string INITIATEDELAYOPTIMIZER = "prediction.geometry.initiatedelayoptimizer";
        public const string GETMAPPINGEVENTTYPE = "prediction.geometry.getmapping";
        public const string GETPLANESSPLOPTIONSEVENTTYPE = "prediction.geometry.planessploptions";
        public const string SPLSETTINGSEVENTTYPE = "prediction.geometry.splsettings";

        public const string UPDATEDSWVIEWPOINTS = "prediction.geometry.updatedswviewpoints";

        public const string SHOWLOADER = "prediction.geometry.showloader";
        public const string HIDELOADER = "prediction.geometry.hideloader";

        public const string ACOUSTIC2DLOADERAPI = "prediction.geometry.acoustic2dloaderapi";
        public const string AUTOSPLAY = "prediction.geometry.autosplay";
        public const string AUTOSPLAYPOINTS = "prediction.geometry.autosplaypoints";
        public const string DSWCOVERAGEANGLEEVENT = "prediction.geometry.coverageangle";
        public const string CABINETLIMITINDICATIONEVENTTYPE = "prediction.geometry.cabinetlimitindication";

        /// <summary>
        /// Joining with COMMAPLUSSPACEDELIMITER and splitting on COMMA_SEPARATOR do not round-trip
        /// cleanly. string.Join(", ", "a", "b") gives "a, b", and "a, b".Split(',') gives "a" and "
        /// b", so the second piece needs Trim.
        /// </summary>
        public const string COMMA_SEPARATOR = ",";
        public const string COMMAPLUSSPACEDELIMITER = ", ";

        public const string UNDERSCORE_STRING = "_";

        /// <summary>
        /// The char forms fit string.Split(char) and IndexOf(char), while UNDERSCORE_STRING fits
        /// concatenation and Split(string). "a_b".Split(UNDERSCORE_SEPARATOR) returns "a" and "b".
        /// </summary>
        public const char UNDERSCORE_SEPARATOR = '_';
        public const char SPACE_SEPARATOR = ' ';
        public const char FORWARD_SLASH = '/';
        public const char SEMICOLONDELIMITER = ';';
        public const char DOTDELIMITER = '.';
        /// <summary>
        /// Placed between a label and a value, "Delay" + COLONPLUSSPACEDELIMITER + "5" gives
        /// "Delay: 5".
        /// </summary>
        public const string COLONPLUSSPACEDELIMITER = ": ";

        /// <summary>
        /// COMMA_CHARACTER is the single character of COMMA_SEPARATOR, and DOT_CHARACTER holds the
        /// same char as DOTDELIMITER, so either name can be used interchangeably in Split or
        /// IndexOf.
        /// </summary>
        public const char COMMA_CHARACTER = ',';
        public const char DOT_CHARACTER = '.';

        public const string GCF_FILEEXTENSION = ".gcf";
        public const string UCF_FILEEXTENSION = ".ucf";
        public const string ARRAYSSNAPSHOT = "arraysSnapshot";
        public const string AVERAGEPROBE = "rec_avg";
        public const string SERIESVISUALISATIONFILES = "prediction.geometry.seriesvisualizationfiles";
        public const string ARRAYSYSTEMSEVENTTYPE = "prediction.geometry.arraysystems";
        public const string DEFAULTARRAYSYSTEMNAME = "Default_System";
        /// <summary>
        /// Both extensions are lower case with a leading dot. A file named with ".OBJ" fails an
        /// ordinal == check against ObjectFileExtension unless case is ignored.
        /// </summary>
        public const string ObjectFileExtension = ".obj";
        public const string MaterialFileExtension = ".mtl";

        public const string SAVEOPTIONSTATE = "prediction.geometry.saveoptionstate";

        public const string SHOWRAYSEVENTTYPE = "prediction.geometry.showrays";
        public const string COLLAPSESHOWRAYSEVENTTYPE = "prediction.geometry.collapseshowrays";
        public const string DIRECTSPLPROPERTIES = "prediction.geometry.directsplproperties";
        public const string ADDPROBEEVENTTYPE = "prediction.geometry.addprobe";
        public const string GETPROBESEVENTTYPE = "prediction.geometry.getprobes";
        public const string PROBESDATAEVENTTYPE = "prediction.geometry.probesdata";
        public const string ACOUSTIC2DPLANESEVENTTYPE = "prediction.geometry.acoustic2dplanes";
        public const string SPLVSDISTANCEGRAPHEVENTTYPE = "prediction.geometry.splvsdistancegraph";
        public const string UPDATESUSPENSIONPOINTEVENTTYPE = "prediction.geometry.updatesuspensionpoint";
        public const string DELAYSPREADPROPERTIES = "prediction.geometry.delayspreadproperties";
        public const string DSWMAPPINGPROPERTIES = "prediction.geometry.dswmappingproperties";
        public const string SPLVSDISTANCEPROPERTIESEVENTTYPE = "prediction.geometry.splvsdistanceproperties";
        public const string RAYSANGLEUPDATEEVENTTYPE = "prediction.geometry.raysangleupdated";
        public const string DELAYOPTIMIZERLOCKDELAYEVENTTYPE = "prediction.geometry.delayoptimizerlockdelay";
        public const string DELAYOPTIMIZERDELAYEVENTTYPE = "prediction.geometry.delayoptimizerdelay";
        public const string IMPORTIMAGEVENUE = "prediction.geometry.importimage";
        public const string OTHERDETAILSEVENTTYPE = "prediction.geometry.otherdetails";

        public const string PROJECTSIMAGEDATA = "prediction.geometry.projectsimagedata";

        public const string PASTEARRAYPOSITIONSSTATEEVENT = "prediction.geometry.pastearraypositionsstate";

        public const string PASTEGROUPPOSITIONSSTATEEVENT = "prediction.geometry.pastegrouppositionsstate";

        public const string PASTECABINETANGLESSTATEEVENT = "prediction.geometry.pastecabinetanglessstate";

        public const string HIGHLIGHTRAYSEVENT = "prediction.geometry.highlightrays";

        public const string CREATETAGORFOLDEREVENTTYPE = "prediction.geometry.createtagorfolder";
        public const string CREATETAGORFOLDERNEWEVENTTYPE = "prediction.geometry.createtagorfoldernew";
        public const string DELETETAGEVENTTYPE = "prediction.geometry.deletetag";
        public const string RENAMETAGORFOLDEREVENTTYPE = "prediction.geometry.renametagorfolder";
        public const string UPDATEHIDESTATETAGSANDOBJECTSEVENTTYPE = "prediction.geometry.updatehidestatetagsandobjects";
        public const string REFRESHTAGSEVENTTYPE = "prediction.geometry.refreshtags";

        /// <summary>
        /// Both special-geometry event names contain an upper-case G after "special", so
        /// lower-casing an incoming name before comparing would stop it matching these constants.
        /// </summary>
        public const string SPECIALGEOMETRYRESPONSEEVENTTYPE = "prediction.geometry.specialGeometryresponse";
        public const string SPECIALGEOMETRYVISUALIZATIONFILEEVENTTYPE = "prediction.geometry.specialGeometryvisualizationfile";

        public const string CURRENTVENUESNAPSHOTEVENTTYPE = "prediction.geometry.currentvenuesnapshot";
        public const string CURRENTACOUSTICSNAPSHOTEVENTTYPE = "prediction.geometry.currentacousticsnapshot";

        public const string THEMECHANGEDEVENTTYPE = "prediction.geometry.themechanged";
        public const string RELOADTHEMEEVENTTYPE = "prediction.geometry.reloadtheme";

        public const string DEVMODETOGGLEEVENTTYPE = "prediction.geometry.devmodetoggle";

        /// <summary>
        /// "showImportOptions" and "showImportOptionsDragDrop" are camel-cased, and the first is a
        /// prefix of the second. StartsWith(SHOWIMPORTOPTIONSEVENTTYPE) is true for both, while ==
        /// separates them.
        /// </summary>
        public const string SHOWIMPORTOPTIONSEVENTTYPE = "prediction.geometry.showImportOptions";
        public const string SHOWIMPORTOPTIONSDRAGDROPEVENTTYPE = "prediction.geometry.showImportOptionsDragDrop";

        // MELDAVEL Mapping Toggle - default option.
        public const string MAPPINGOPTION1 = "Use complex summation for frequencies below 300 Hz";

        // MELDAVEL Mapping Toggle - second option.
        public const string MAPPINGOPTION2 = "Use complex summation for all frequencies";

        /// <summary>
        /// Page identifiers are strings, not numbers. Comparing one with the integer 1 does not
        /// compile, and "01" does not equal VENUE_PAGE.
        /// </summary>
        public const string VENUE_PAGE = "1";
        public const string ACOUSTICS_PAGE = "2";
        public const string MECHANICS_PAGE = "3";

        public const string MODE_3D = "3D";
        public const string MODE_2D = "2D";

        public const string USER_ACTION = "Action";

        public const string BASE_ACTION = "NoAction";

        public const string USER_ACTION_IS_GALNELIX = "Updated GALNELIX filters";

        public const string PASTE_HERE_ACTION = "Paste Here Temp";

        public const string ADDNEWCORNER = "Add New Corner";

        public const string DELETECORNER = "Delete Corner";

        public const string OPENPROJECT = "Open Project";

        // Used to pass unit filter type in GALNELIX json.
        public const string UNITS_ABC = "1U1";

        public const string SPATHEAD_ASSET_TYPE = "Spathead";
        /// <summary>
        /// SPATHEAD_HANGLE_PROPERTY, LinesBlock_HANGLE_PROPERTY and IMAGE_HANGLE_PROPERTY all hold
        /// "HAngle", and the posX/posY/posZ keys repeat as well. Equal consts cannot be separate
        /// case labels in one switch, and a key alone does not say which of these kinds it came
        /// from.
        /// </summary>
        public const string SPATHEAD_HANGLE_PROPERTY = "HAngle";
        public const string SPATHEAD_POS_X_PROPERTY = "posX";
        public const string SPATHEAD_POS_Y_PROPERTY = "posY";
        public const string SPATHEAD_POS_Z_PROPERTY = "posZ";
        public const string LinesBlock_HANGLE_PROPERTY = "HAngle";
        public const string LinesBlock_VANGLE_PROPERTY = "VAngle";
        public const string LinesBlock_RANGLE_PROPERTY = "RAngle";
        public const string LinesBlock_POS_X_PROPERTY = "posX";
        public const string LinesBlock_POS_Y_PROPERTY = "posY";
        public const string LinesBlock_POS_Z_PROPERTY = "posZ";
        /// <summary>
        /// Plane keys are camelCase, but LISTENING_HEIGHT_PROPERTY starts with a capital L. Each
        /// key must be used with exactly the casing shown.
        /// </summary>
        public const string PLANE_NAME_PROPERTY = "planeName";
        public const string PLANE_TYPE_PROPERTY = "planeType";
        public const string LISTENING_HEIGHT_PROPERTY = "ListeningHeight";
        public const string INCLUDE_IN_MAPPING = "includeInMapping";
        public const string IS_SOLID = "isSolid";
        public const string IMAGE_HANGLE_PROPERTY = "HAngle";
        public const string IMAGE_VANGLE_PROPERTY = "VAngle";
        public const string IMAGE_RANGLE_PROPERTY = "RAngle";

        // Action values for Undo Redo Custom Message
        public const string CORNERUPDATED_ACTION = "Updated Plane corner";
        public const string PLANE_VENUE_DRAWING_OPACITY = "imageOpacity";
        public const string PLANE_VENUE_DRAWING_INVERT_COLORS = "imageInvertColors";

        // Tag Properties
        public const string TAG_NAME_PROPERTY = "tagName";
        public const string TAG_NAME_IMAGE_PROPERTY = "tagImageName";

        // Generate zip file for Animation requirement.
        public const string THREEJSSNAPSHOT = "ThreeJsSnapshot";
        public const string ACOUSTICSSNAPSHOT = "AcousticsSnapshot";

        // Textures Path event Name
        public const string TEXTURESPATHEVENTNAME = "prediction.geometry.texturespath";

        // Release Versions Path
        public const string RelativeAssets3dPath = "assets/3d/";
        public const string RelativeTexturesPath = "assets/3d/textures";
        public const string RelativeAssetsPMDTPath = "assets/PMDT";
        public const string RelativeTourPointsPath = "assets/tourpoints.json";

        public const string DEBUG_CONFIGURATION = "Debug";

        public const string GETSERIESEVENTYPE = "prediction.geometry.getseries";
        public const string UPDATEPLANETYPEEVENTTYPE = "prediction.geometry.updateplanetype";

        // Bullet tooltip styles for Limit indicator.
        public const string BULLETTOOLTIPID = "bulletTooltip";
        public const string IDENTICALPRIMARYSPEAKERPRESET = "IdenticalPrimarySpeakerPreset";
        public const string SPEAKERANGLE = "SpeakerAngle";
        public const string ARRAYVANGLE = "ArrayVAngle";
        /// <summary>
        /// Both bullet classes are lower case and hyphenated and share the suffix "-bullet";
        /// EndsWith("-bullet") matches either.
        /// </summary>
        public const string NORMAL_BULLET_CLASS = "normal-bullet";
        public const string WARNING_BULLET_CLASS = "warning-bullet";

        // Cardioid rear speaker suffix - used for speaker name.
        public const string CARDIOIDEXTENSION = " - REAR";

        // Cardioid rear id suffix - used for speaker id.
        public const string CARDIOID_REAR_EXTENSION = "_REAR";

        public const string BASEPLATE_LABEL = "BP";
        public const string DOWNFILL_LABEL = "DF";
        public const string ARRAYFRAME_ANGLELABEL = "AF";
        public const string OPEN_GALNELIX = "Open GALNELIX...";
        public const string CABINETCOUNT_ERRORMESSAGE = "Mixed Array should have atleast one speaker";

        // Bullet tooltips for Limit Indicator
        public const string LimitIndicationToolTip = "Headroom (dB) <br>";
        /// <summary>
        /// This text and the headroom channel prefix are plain strings. Unlike the tooltip above,
        /// this one contains no "&lt;br&gt;" markup.
        /// </summary>
        public const string SelectArrayForHeadroom = "Select Array to view Headroom info";
        public const string Headroom_SUB_ChannelPrefix = "SUB";

        // Export
        public const string ExportStarted = "Export started";
        public const string ExportCompleted = "Export completed";
        public const string NoArraysToExport = "No valid Arrays to Export";

        /// <summary>
        /// The leading space separates the unit from a number, so 3.5 + DECIBEL_UNIT gives "3.5
        /// dB".
        /// </summary>
        public const string DECIBEL_UNIT = " dB";

        /// <summary>
        /// System ids use an underscore between their parts, while the frame names below use a
        /// space. Splitting a system id on UNDERSCORE_SEPARATOR gives two pieces, and the same
        /// split on a frame name gives one.
        /// </summary>
        public const string A12_SYSTEMID = "VTX_A12";
        public const string F12_SYSTEMID = "VTX_F12";
        public const string F15_SYSTEMID = "VTX_F15";
        public const string A6_MF_FRAME = "A6 MF";
        public const string A8_MF_FRAME = "A8 MF";

        /// <summary>
        /// Each of the three settings labels ends with the text of SETTINGS, so "Subwoofer" +
        /// SETTINGS equals SUBWOOFER_SETTINGS, and EndsWith(SETTINGS) is true for all three.
        /// </summary>
        public const string PRIMARYSPEAKER_SETTINGS = "PrimarySpeaker Settings";
        public const string SECONDARYSPEAKER_SETTINGS = "SecondarySpeaker Settings";
        public const string SUBWOOFER_SETTINGS = "Subwoofer Settings";
        public const string SETTINGS = " Settings";

        public const string PROPERTIESRECALLEVENTTYPE = "prediction.geometry.propertiesrecall";
        public const string PARTIALPROPERTYRECALLEVENTTYPE = "prediction.geometry.partialpropertyrecall";
        public const string PARTIALPROPERTYRECALLWITHOUTREQUESTIDEVENTTYPE = "prediction.geometry.partialpropertyrecallwithoutrequestid";
        public const string AUTO_SPLAY = "Auto Splay";

        // Invalid Planes
        public const string InvalidPlanesFound = "Invalid plane(s) found";

        public const string SITTING = "Sitting";
        public const string STANDING = "Standing";
        public const string SOPLANE_ASSET_TYPE = "SOPlane";
        /// <summary>
        /// The GROUPTYPE_ constants below use different text, for example "BalconySO" rather than
        /// "Curved", so an asset type and a group type never compare equal.
        /// </summary>
        public const string BALCONYSO_ASSET_TYPE = "Curved";

        public const string NORMALSO_ASSET_TYPE = "Straight";
        public const string REVOLUTIONSO_ASSET_TYPE = "Revolution";
        public const string SO_NAME_PROPERTY = "specialObjectName";
        public const string SO_TYPE_PROPERTY = "specialObjectType";
        public const string GROUPTYPE_BALCONY_SO = "BalconySO";
        public const string GROUPTYPE_NORMAL_SO = "NormalSO";
        public const string GROUPTYPE_REVOLUTION_SO = "RevolutionSO";

        public const int MOVEBY_DELTA = 5;
        public const string PASTE_ACTION = "Paste";

        public const string DUPLICATE_ACTION = "Duplicate";

        /// <summary>
        /// PASTEHERE_ACTION has no space and differs from PASTE_HERE_ACTION above.
        /// "PasteHere".StartsWith(PASTE_ACTION) is true, so a prefix test for PASTE_ACTION also
        /// catches it, while == does not.
        /// </summary>
        public const string PASTEHERE_ACTION = "PasteHere";

        public const string SYMMETRY_ACTION = "Symmetry";

        public const string OPERATION = "Operation";

        /// <summary>
        /// The bounds are doubles, so they compare with double inputs without a cast. With them,
        /// Math.Clamp(0.5, GRID_SIZE_MIN, GRID_SIZE_MAX) returns 1 and Math.Clamp(2500,
        /// GRID_SIZE_MIN, GRID_SIZE_MAX) returns 1000.
        /// </summary>
        public const double GRID_SIZE_MAX = 1000d;

        public const double GRID_SIZE_MIN = 1d;
        public const string NotApplicable = "NA";

        /// <summary>
        /// State strings are lower case and hyphenated. SELECTED_DISABLED and NOT_SELECTED_DISABLED
        /// both end in "-disabled", so EndsWith("-disabled") matches either, and only == separates
        /// them.
        /// </summary>
        public const string ENABLED = "enabled";
        public const string READ_ONLY = "read-only";
        public const string HIDDEN = "hidden";
        public const string SELECTED_DISABLED = "selected-disabled";
        public const string NOT_SELECTED_DISABLED = "notselected-disabled";
        public const string INTERMEDIATE = "intermediate";
        public const string CUSTOM_RANGE_STRING = "custom-range-string";
        public const int UNDO_REDO_MAX_COUNT = 100;

        public const string SUSPENDED_OR_GROUNDSTACK_ARRAYPANELINFO = "prediction.geometry.suspendedorgroundstackarraypanelinfo";
        public const string DISTRIBUTED_SUBWOOFER_ARRAYPANELINFO = "prediction.geometry.distributedsubwooferarraypanelinfo";
        public const string POINTSOURCE_ARRAYPANELINFO = "prediction.geometry.pointsourcepanelinfo";

        public const string VENUE = "venue";

        public const string MECHANICS_ASSET_TYPE = "Mechanics";

        /// <summary>
        /// Mechanics keys are camelCase except PICK_POINT, which begins with a capital. As with the
        /// other keys, the case must match exactly.
        /// </summary>
        public const string ARRAY_FRAME_ANGLE = "arrayFrameAngle";
        public const string ADD_CABLE_WEIGHT = "addCableWeight";
        public const string SUSPENSION_MODE = "suspensionMode";
        public const string SUSPENSION_POINT = "suspensionPoint";
        public const string ARRAY_FRAME_TYPE = "arrayFrameType";
        public const string EXTENSION_BAR_LOCATION = "extensionBarLocation";
        public const string EXTENSION_BAR_POSITION = "extensionBarPosition";
        public const string PULL_BACK_FRAME = "pullBackFrame";
        public const string PULL_BACK = "pullBack";
        public const string FRAME_ORIENTATION = "frameOrientation";
        public const string PICK_POINT = "PickPoint";
        public const string MAKE_TYPE = "makeType";
        public const string EXT_BAR_COUNT = "extBarCount";
        public const string IS_RC500_COMPATIBLE = "isRC500Compatible";
        /// <summary>
        /// bool.Parse accepts only "True" and "False" in any case, so "Yes" and "No" have to be
        /// compared as text, for example value == YES, rather than parsed.
        /// </summary>
        public const string YES = "Yes";
        public const string NO = "No";

        public const string MECHANICSSYSTEMGROUPARRAYCHANGED = "prediction.geometry.mechanicssystemgrouparraychanged";
        public const string MECHANICS2DARRAYRELOAD = "prediction.geometry.mechanics2darrayreload";
        public const string MECHANICS2DARRAYANDGRIDRELOAD = "prediction.geometry.mechanics2darrayandgridreload";
        public const string PARTIALVIEWUPDATE = "prediction.geometry.partialviewupdate";
        /// <summary>
        /// These extensions follow the same lower-case, leading-dot form as PROJECTEXTENSION, so
        /// they compare directly with Path.GetExtension output when case matches.
        /// </summary>
        public const string SKP_FILEEXTENSION = ".skp";
        public const string PDF_FILEEXTENSION = ".pdf";
        public const string DXF_FILEEXTENSION = ".dxf";
        public const string DWG_FILEEXTENSION = ".dwg";
        public const string DNG_FILEEXTENSION = ".dng";

        public const string SPEAKER = "Speaker";
        public const string ARRAYFRAME = "ArrayFrame";
        public const string BASEPLATE = "BasePlate";

        // Circuit naming parameters.
        public const string CIRCUITGROUPNAMEPREFIX = "Circuit ";
        public const string DIRECTIVITYMETHOD_LINEARRAY = "LineArray";

        public const string RIGGING_POINTS = "prediction.geometry.riggingpoints";
        /// <summary>
        /// The installed-path constant ends with '/', so concatenating it with MACPREDICTIONEXEPATH
        /// forms an absolute path with neither a doubled nor a missing slash.
        /// </summary>
        public const string MACPREDICTIONINSTALLEDPATH = "/Applications/";
        public const string MACPREDICTIONEXEPATH = "Venue Synthesis.app";

        public const string DELETE = "Delete";
        public const string MUTE = "Mute";
        public const string UNMUTE = "Unmute";
        public const string HIDE = "Hide";
        public const string SHOW = "Show";
        public const string SOLO = "Solo";
        public const string COLLAPSE = "Collapse";
        public const string EXPAND = "Expand";

        public const string MULTIPLE_GROUPS = "Multiple Groups";

        public const string KG = "kg";
        public const string POUND = "lbs";
        public const string METER = "m";
        public const string FEET = "ft";
        public const string DECIBAL_WITH_BRACKET = " (dB)";
        public const string MILLI_SECOND_WITH_BRACKET = " (ms)";
        /// <summary>
        /// "&amp;deg;" is an HTML entity. It shows as a degree sign only where the text is rendered
        /// as HTML; elsewhere "Angle" + DEGREE_ANGLE_WITH_BRACKET shows literally as "Angle
        /// (&amp;deg;)". The two bracket forms above start with a space in the same way.
        /// </summary>
        public const string DEGREE_ANGLE_WITH_BRACKET = " (&deg;)";

        // Export PDF
        public const string EXPORTPDFBUTTONSTATE = "prediction.geometry.exportpdfbuttonstate";

        // Notifications
        public const string ERRORMESSAGE = "prediction.geometry.errormsg";
        public const string NOTIFICATIONMESSAGE = "prediction.geometry.notificationmsg";

        public const string CIRCUIT_INFO = "prediction.geometry.circuitinfo";
        public const string CURRENT_ARRAY_INFO = "prediction.geomery.currentarrayinfo";

        // DefaultPoint in Point Source Array
        public const string DEFAULT_PROJECT_NAME = "Untitled Project";
        /// <summary>
        /// DEFAULT_POINT_ID starts with an upper-case P, while PLANE_ID_PREFIX is a lower-case p,
        /// so an ordinal StartsWith(PLANE_ID_PREFIX) is false for "P1".
        /// </summary>
        public const string DEFAULT_POINT_ID = "P1";
        public const string DEFAULT_POINT_NAME = "Point 1";
        public const int PLANE_MAPPED = 1;
        public const string REVERSED = "Reversed";

        // VRX Series cabinets
        public const string VRXSERIES = "VRX900 Series";

        // Prediction- VAPA
        public const string QuickSpl = "quickspl";
        public const string Coverage = "coverage";
        public const string DirectSpl = "directspl";
        public const string DelaySpread = "delayspread";
        public const string SplvsDistance = "splvsdist";
        public const string Measurement = "measurement";
        public const string MeldavelMapping = "dswmapping";
        public const string AutoSplay = "autosplay";

        // Prediction- VAPA
        public const string SplodIndividualFrequncy = "splodindividualfrequency";
        public const string SplodFrequencyRange = "splodfrequencyrange";

        // Hyphen separator.
        public const string HYPHEN_SEPARATOR = " - ";
        /// <summary>
        /// Splitting text built with HYPHEN_SEPARATOR on HYPHEN_DELIMITER leaves spaces. "A -
        /// B".Split('-') gives "A " and " B", so each piece needs Trim, or the split should use the
        /// full " - " string.
        /// </summary>
        public const char HYPHEN_DELIMITER = '-';

        // UnitType
        public const string SUSPENDEDARRAY = "Suspended Array";
        /// <summary>
        /// This unit type contains a hyphen. Splitting a label that includes it on HYPHEN_DELIMITER
        /// would cut "Ground-stacked Array" in two, which is another reason to split on the full
        /// separator string.
        /// </summary>
        public const string GROUNDSTACKEDARRAY = "Ground-stacked Array";
        public const string SUSPENDEDSUBWOOFERARRAY = "Suspended Subwoofer Array";
        public const string DISTRIBUTEDSUBWOOFERARRAY = "Distributed Subwoofer Array";
        public const string POINTSOURCE = "Point Source";
        /// <summary>
        /// Both Documents paths are relative and end with '/', so a file name can be appended
        /// directly. The logs path repeats the folder path with "Logs/" added, but it is written
        /// out in full, so changing one does not change the other.
        /// </summary>
        public const string DOCUMENTS_HPRO_VS_FOLDER_PATH = "Documents/Northwind Audio/Venue Synthesis/";
        public const string MAC_DEFAULT_LOGS_PATH = "Documents/Northwind Audio/Venue Synthesis/Logs/";
        public const string MAC_DEFAULT_WEBAPP_PATH = "Venue Synthesis.app/Contents/Resources/webAppResources";

        public const string CheckGlobalErrorTray = "Please check the Global Error tray for more details";
        /// <summary>
        /// Message fragments are meant to be joined in order. AcousticalEngineError +
        /// RetryOperation reads "...Engine. Please retry the operation.", because the first ends
        /// with ". " and the second starts with a capital.
        /// </summary>
        public const string AcousticalEngineError = "Failed to establish communication with Acoustical Engine. ";
        public const string RetryOperation = "Please retry the operation.";
        public const string LAST_OPERATION_FAILED = "Last operation failed. ";

        // Mapped Message
        public const string LAST_OPERATION_PARTIALLY_SUCCESSFUL = "Last operation partially successful.";

        /// <summary>
        /// Both fragments begin and end with a space so they can sit between a subject and
        /// following text. "Export" + Failed + RetryOperation gives "Export failed. Please retry
        /// the operation."
        /// </summary>
        public const string PartiallySuccessful = " partially successful. ";
        public const string Failed = " failed. ";

        public const string USERSKIPPEDVERSION = "UserSkippedVersion";

        // Default Cable Weight
        public const float DefaultCableWeight = 0f;

        // MELDAVEL Multiple No Of Cabinets
        public const string MELDAVEL_MULTIPLE_NOOFCABINETS = "Multiple";

        // MELDAVEL's loudspeaker position naming convention
        public const string DSWLOUDSPEAKERNAMEPREFIX = "Position";

        public const string METADATA_TEXT = "text";
        public const string SOLROZO_TO_QT_IP = "127.0.0.1";
        public const int SOLROZO_TO_QT_PORT_DEBUG = 1234;
        public const string PREDICTION_OPERATION_FAILED = "prediction.geometry.predictionoperationfailed";

        // Default Ear Height - VAPA#2
        public const double DEFAULTSITTINGHEIGHT = 1.2;
        /// <summary>
        /// DEFAULTSITTINGHEIGHT and DEFAULTSTANDINGHEIGHT are doubles 0.5 apart. Neither 1.2 nor
        /// 1.7 has an exact binary double form, so a height reached by arithmetic should be
        /// compared with them using a tolerance rather than ==.
        /// </summary>
        public const double DEFAULTSTANDINGHEIGHT = 1.7;

        // Export PDF cross platform constants
        public const string FONT_TITILLIUMWEB = "TitilliumWeb";
        public const string EXPORTPDFPROCESSEDEVENTTYPE = "prediction.geometry.exportpdfprocessed";
        public const string EXPORTPDFPROGRESSEVENTTYPE = "prediction.geometry.exportpdfprogress";
        public const string FAILEDRENAMESYSTEMGROUPSANDARRAYS = "prediction.geometry.failedrenamesystemgroupsandarrays";
        public const string FAILEDRENAMEGROUPSANDPLANES = "prediction.geometry.failedrenamegroupsandplanes";
        public const string NAVIGATE_TO_VENUE = "prediction.geometry.navigatetovenue";
        public const string FILE_OPEN = "fileOpen";
        public const string APP_RELOAD = "applicationReload";
        public const string BYPASS_DASHBOARD_TO_VENUE = "bypassDashboardToVenue";
        /// <summary>
        /// Sort direction values are short lower-case tokens. The sort field keys below them are
        /// camelCase, with SIZE all lower case.
        /// </summary>
        public const string ASCENDING_ORDER = "asc";
        public const string DECENDING_ORDER = "desc";
        public const string VENUE_NAME = "venueName";
        public const string UPDATED_DATE = "updatedDate";
        public const string ACCESSED_DATE = "accessedDate";
        public const string SIZE = "size";
        public const string HELPFILENAME = "Credits.pdf";
        public const string RELEASENOTESFILENAME = "Release Notes.pdf";
        public const string CONTACTJBLURL = "https://support.northwind.example/support";

        public const string PROJECTFILE_RC500_DATAFIX_VERSION = "6.2.0.0";
        public const string PROJECTFILE_ONEDOTFILE_UPDATED_VERSION = "6.1.0.0";
        public const string PROJECTFILE_ONEDOTFIVE_VERSION = "6.0.0.0";
        public const string PROJECTFILE_VERTEX_8DECIMAL_VERSION = "5.1.0.0";
        public const string PROJECTFILE_VERTEXANDPLANEIDCHANGE_VERSION = "5.0.0.0";
        public const string PROJECTFILE_OFFAXISINCABINETS_VERSION = "4.9.0.0";
        public const string PROJECTFILE_DISABLE_COVERAGE_OPTIONS = "4.8.0.0";
        public const string PROJECTFILE_CG_RESISTORCOLOR_VERSION = "4.7.0.0";
        public const string PROJECTFILE_OFFAXISV_VERSION = "4.6.0.0";
        public const string PROJECTFILE_TAGHIDEBUTTONSTATE_VERSION = "4.5.0.0";
        public const string PROJECTFILE_SPACINGMETHOD_VERSION = "4.4.0.0";
        public const string PROJECTFILE_SYSTEMGROUPROTATION_VERSION = "4.3.0.0";
        public const string PROJECTFILE_TAGSANDSYSGRPSCOLOR_VERSION = "4.2.0.0";
        public const string PROJECTFILE_THEME_VERSION = "4.0.0.0";
        public const string PROJECTFILE_OFFAXIS_VERSION = "3.2.0.0";
        public const string PROJECT_FILE_TAG_VERSION = "3.1.0.0";
        public const string PROJECTFILE_ARRAYREORDERING_VERSION = "3.0.0.0";
        public const string PROJECTFILE_SYSTEMGROUPUPDATE_VERSION = "2.0.0.0";
        public const string PROJECTFILE_LISTENINGHEIGHTUPDATE_VERSION = "2.1.0.0";
        public const string PROJECTFILE_LOCKREMOVED_VERSION = "2.2.0.0";
        public const string PREDICTIONDATA_ISEXAMPLEPROJECTS_VERSION = "2.0.0.0";
        public const string ALL = "All";

        // Count of Unique TAG Colors and Unique System Group Colors
        public const int UNIQUETAGSCOLORCOUNT = 12;
        /// <summary>
        /// As counts, these give zero-based colour indexes 0 to 11 for tags and 0 to 8 for system
        /// groups.
        /// </summary>
        public const int UNIQUESYSTEMGROUPSCOLORCOUNT = 9;
        /// <summary>
        /// DEFAULTTAGSCOUNT matches the two tag ids defined in this class, MASTER_TAG_ID and
        /// UNTAGGED_TAG_ID.
        /// </summary>
        public const int DEFAULTTAGSCOUNT = 2;
        /// <summary>
        /// BYTES_PER_MB is 1024 × 1024. Dividing an int byte count by it truncates: 5242880 /
        /// BYTES_PER_MB is 5, and 1572864 / BYTES_PER_MB is 1, but casting the count to double
        /// first gives 1.5.
        /// </summary>
        public const int BYTES_PER_MB = 1048576;

        // Theme mode change time
        public const int THEME_INITIALIZATION_WAIT_TIME = 10000;

        /// <summary>
        /// Both wait values are ints. Read as milliseconds, as by Task.Delay(int) or
        /// TimeSpan.FromMilliseconds, 5000 is five seconds and the theme wait of 10000 above is
        /// ten.
        /// </summary>
        public const int FIVE_SECONDS_TIMEOUT = 5000;

        /// <summary>
        /// ZERO_STRING equals 0.ToString(), but "00" and "0.0" do not equal it, so it matches only
        /// that exact single-character text.
        /// </summary>
        public const string ZERO_STRING = "0";
    }
}
