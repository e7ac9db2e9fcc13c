/*
 * Holds string constants that name task-manager key prefixes and operations, so the code that
 * starts a task and the code that checks it can match on identical text. They are compile-time
 * constants, so any assembly that references them embeds the text at build time and must be
 * rebuilt to see a change.
 */
using System.Threading.Tasks;

namespace Utilities
{
    public static class ACEConstants
    {
        /// <summary>
        /// Task Manager key prefix
        /// </summary>
        public const string KEYPREFIX_IMPORT = "ImportFileKey";
        /// <summary>
        /// Key prefixes are plain text, so prefixes of different tasks must stay distinct for their
        /// keys not to collide.
        /// </summary>
        public const string KEYPREFIX_PLANES = "GCFPlanes";
        public const string KEYPREFIX_EXPORT = "GCFExport";
        public const string KEYPREFIX_SPLPROJECTSETTINGS = "SPLProjectSettings";
        public const string KEYPREFIX_SPLPLANESDATA = "SPLPlanesData";
        public const string KEYPREFIX_SPLCLFDATA = "SPLCLFData";
        public const string KEYPREFIX_LOADARRAY = "LoadArrays";
        public const string IMPORT_GEOMETRY = "ImportGeometry";
        public const string THREED_VENUE_BUILDING = "VenueGeometry";

        /// <summary>
        /// Task Manager Operations
        /// </summary>
        public const string OPERATION_IMPORT = "Import";
        public const string OPERATION_VALIDATE = "CreateUpdateValidate";

        public const string DXF_VALIDATE = "DxfValidate";
        public const string OPERATION_EXPORT = "ExportPlanes";
        public const string OPERATION_LOAD_ARRAYS = "LoadNewArrays";
        /// <summary>
        /// Holds the same text as OPERATION_LOAD_ARRAYS, so a string comparison cannot tell the two
        /// apart.
        /// </summary>
        public const string HEADER_LOAD_NEW_ARRAYS = "LoadNewArrays";
        public const string QUICKSPL = "QuickSPL";
        public const string OPERATION_SEND_CLFDATA = "CLFData";
        public const string OPERATION_SEND_PROJECTSETTINGS = "ProjectSettings";
        public const string OPERATION_SEND_PLANESDATA = "Planes";
        /// <summary>
        /// Same text as QUICKSPL, so either constant matches the other.
        /// </summary>
        public const string OPERATION_QUICKSPL = "QuickSPL";
        public const string OPERATION_DIRECTSPL = "DirectSPL";
        public const string OPERATION_DELAYSPREAD = "DelaySpread";
        public const string OPERATION_MELDAVEL2DMAPPING = "Meldavel2dMapping";
        public const string OPERATION_DELAYOPTIMIZER = "DelayOptimizer";
        public const string OPERATION_CANCELOPERATION = "CancelOperation";
        public const string OPERATION_MEASUREMENTMODE = "MeasurementMode";
        /// <summary>
        /// The value does not follow the member name, so code that compares against the literal
        /// must use this text, not the identifier.
        /// </summary>
        public const string OPERATION_Acoustic2D = "Geom3Dto2D";
        public const string OPERATION_SPLVSDISTANCE = "SPLoverDist";
        public const string CLF_LOAD_TRIGGER = "CLF_LOAD_TRIGGER";
    }
}
