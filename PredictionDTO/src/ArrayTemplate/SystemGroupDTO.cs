/*
 * Describes a system group of loudspeakers: ids, colour, configuration, counts, mute, solo and
 * hidden state, spacing and alignment settings, the loudspeakers themselves, view points,
 * string-keyed mechanical data, centre positions and preset and circuit groupings. Clone builds a
 * deep copy: it clones each loudspeaker, the view points, every mechanical data entry, the centre
 * positions and each preset group, and copies scalars and strings directly. As a result, no nested
 * collection or object is shared with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.MELDAVEL;
using CommonSgfEnums;
using PredictionDTO.Meldavel;
using Utilities;

namespace PredictionDTO.ArrayTemplate
{
    public class SystemGroupDTO : ICloneable
    {
        public string RequestId { get; set; }
        public string SystemGroupId { get; set; }
        public string LoudSpeakerSystemId { get; set; }
        public string SystemGroupName { get; set; }
        public string Color { get; set; }
        public string Configuration { get; set; }
        public int NoOfLoudSpeakers { get; set; }
        public int NoOfCabinets { get; set; }
        /// <summary>
        /// IsMute and IsHidden are ButtonState while IsSolo is a bool, unlike
        /// LoudSpeakerProperties, where only IsMute is a ButtonState.
        /// </summary>
        public ButtonState IsMute { get; set; }
        public bool IsSolo { get; set; }
        public ButtonState IsHidden { get; set; }
        public bool IsCollapsed { get; set; }
        public bool LimitIndication { get; set; }
        public string AxisAlignment { get; set; }
        public bool SymmetryState { get; set; }
        public string SpacingMethod { get; set; }
        public double LoudSpeakerSpacing { get; set; }
        public string Method { get; set; }
        public bool AllowMixedProductTypes { get; set; }
        /// <summary>
        /// Orientation defaults to Column; MechanicalData, ViewPoints, CenterPositions and
        /// PresetsAndCircuitGroups start null, unlike LoudSpeakerDTO, which starts as an empty
        /// list.
        /// </summary>
        public SubWooferOrientation Orientation { get; set; } = SubWooferOrientation.Column;
        public int CoverageAngle { get; set; }
        public List<LoudSpeakerDTO> LoudSpeakerDTO { get; set; } = [];
        public ViewPointModel ViewPoints { get; set; }
        public double SystemGroupVAngle { get; set; }
        public Dictionary<string, MechanicalData> MechanicalData { get; set; }
        public ArrayCenterPositions CenterPositions { get; set; }
        public bool IsDuplicate { get; set; }
        public string Guid { get; set; }
        public List<PresetsAndCircuitGroup> PresetsAndCircuitGroups { get; set; }
        public bool IsCasterAdded { get; set; }
        public int OrientationAngle { get; set; }
        public bool IsPointSourceWithAF { get; set; }


        public object Clone()
        {
            var systemGroupDTO = new SystemGroupDTO
            {
                RequestId = RequestId,
                SystemGroupId = SystemGroupId,
                LoudSpeakerSystemId = LoudSpeakerSystemId,
                SystemGroupName = SystemGroupName,
                Color = Color,
                Configuration = Configuration
            };
            // Each loudspeaker is cloned, which requires LoudSpeakerDTO to be non-null and each
            // element to have the non-null layout, aiming, properties and view points its own
            // Clone needs.
            systemGroupDTO.LoudSpeakerDTO = [.. LoudSpeakerDTO.Select(l =>
            {
                return (LoudSpeakerDTO)l.Clone();
            })];
            systemGroupDTO.NoOfLoudSpeakers = NoOfLoudSpeakers;
            systemGroupDTO.NoOfCabinets = NoOfCabinets;
            systemGroupDTO.IsMute = IsMute;
            systemGroupDTO.IsSolo = IsSolo;
            systemGroupDTO.IsHidden = IsHidden;
            systemGroupDTO.IsCollapsed = IsCollapsed;
            systemGroupDTO.LimitIndication = LimitIndication;
            systemGroupDTO.AxisAlignment = AxisAlignment;
            systemGroupDTO.SymmetryState = SymmetryState;
            systemGroupDTO.SpacingMethod = SpacingMethod;
            systemGroupDTO.LoudSpeakerSpacing = LoudSpeakerSpacing;
            systemGroupDTO.Method = Method;
            systemGroupDTO.AllowMixedProductTypes = AllowMixedProductTypes;
            systemGroupDTO.Orientation = Orientation;
            systemGroupDTO.CoverageAngle = CoverageAngle;
            systemGroupDTO.ViewPoints = (ViewPointModel)ViewPoints?.Clone();
            systemGroupDTO.SystemGroupVAngle = SystemGroupVAngle;
            // A null MechanicalData stays null; otherwise every entry's value is cloned under the
            // same key, and the ToDictionary result is then copied once more into the stored
            // dictionary.
            systemGroupDTO.MechanicalData = MechanicalData == null ? null : new Dictionary<string, MechanicalData>(MechanicalData.ToDictionary(entry => entry.Key,
                                               entry => (MechanicalData)entry.Value.Clone()));
            systemGroupDTO.CenterPositions = (ArrayCenterPositions)CenterPositions?.Clone();
            systemGroupDTO.IsDuplicate = IsDuplicate;
            systemGroupDTO.Guid = Guid;
            // Unlike MechanicalData, a null PresetsAndCircuitGroups becomes an empty list, so a
            // clone never carries null here.
            systemGroupDTO.PresetsAndCircuitGroups = PresetsAndCircuitGroups != null ? [.. PresetsAndCircuitGroups.Select(p => (PresetsAndCircuitGroup)p.Clone())] : [];
            systemGroupDTO.IsCasterAdded = IsCasterAdded;
            systemGroupDTO.OrientationAngle = OrientationAngle;
            systemGroupDTO.IsPointSourceWithAF = IsPointSourceWithAF;
            return systemGroupDTO;
        }
    }
}
