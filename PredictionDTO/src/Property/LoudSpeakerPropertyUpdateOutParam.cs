/*
 * Result of a loudspeaker property change: flags naming the follow-up work needed, the affected
 * system group arrays, 2D acoustic data and a name for the undo/redo action.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;

using System.Collections.Generic;


namespace PredictionDTO.Property
{
    public class LoudSpeakerPropertyUpdateOutParam
    {
        /// <summary>
        /// Names the changed property. The flags below are plain bools, so any flag left unset
        /// reads false.
        /// </summary>
        public string PropertyKey { get; set; }
        public bool IsSystemGroupChanged { get; set; }
        public bool IsLoadArrayRequired { get; set; }
        public bool IsSplRequired { get; set; }
        public bool IsDelayResetRequired { get; set; }
        public bool IsMEDataRequired { get; set; }
        public bool IsPropertyRefreshRequired { get; set; }
        public Acoustic2DData Acoustic2DData { get; set; }
        public List<string> ImpactedSystemGroupArrayIds { get; set; }
        public string UserActionNameForUndoRedo { get; set; }
        public string EventType { get; set; }
        public bool ViewPointsChanged { get; set; }
        public PartialViewUpdateDTO partialViewUpdateDTO { get; set; }
        public bool IsRefreshOffAxis { get; set; }
        public bool IsArrayAdded { get; set; }

    }
}
