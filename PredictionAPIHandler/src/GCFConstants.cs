/*
 * Internal aliases that give handlers in this namespace short names for PredictionConstants
 * values; PlaneOriginSpecialObjects is the only literal of its own.
 */
using Utilities;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Event and action names that SpecialObjectHandler sends; PlaneOriginSpecialObjects names the
    /// flow for IVenueUtilityService (neither the project-open nor the import path).
    /// </summary>
    internal static class GCFConstants
    {
        public const string CREATE = PredictionConstants.CREATE;
        public const string PlaneOriginSpecialObjects = "specialobjects";
        /// <summary>
        /// Being const, each alias copies its PredictionConstants value at compile time, so a
        /// changed value there reaches this assembly only after a rebuild.
        /// </summary>
        public const string EVENT_CREATE_SPECIAL_OBJECTS = PredictionConstants.SOCREATEEVENTTYPE;
        public const string EVENT_UPDATE_SPECIAL_OBJECTS = PredictionConstants.SOUPDATEEVENTTYPE;
        public const string EVENT_UPDATE_PARENT_SPECIAL_OBJECTS = PredictionConstants.SOUPDATEPARENT;
        public const string EVENT_ADD_POINTS_TO_SO = PredictionConstants.SOADDPOINTEVENTTYPE;
        public const string EVENT_UPDATE_PLANES = PredictionConstants.UPDATEPLANESEVENTTYPE;
        public const string EVENT_DELETE_PLANES = PredictionConstants.DELETEPLANESEVENTTYPE;
        public const string EVENT_PASTE = PredictionConstants.PASTEEVENTTYPE;
        /// <summary>
        /// Counterpart of ProjectConstants.ShowLoaderState, which aliases SHOWLOADER.
        /// </summary>
        public const string EVENT_HIDE_LOADER = PredictionConstants.HIDELOADER;
        public const string EVENT_UPDATE_OBJECTS_AND_TAGS_HIDE_STATE = PredictionConstants.UPDATEHIDESTATETAGSANDOBJECTSEVENTTYPE;
    }
}
