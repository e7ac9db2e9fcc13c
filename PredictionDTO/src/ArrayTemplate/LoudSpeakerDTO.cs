/*
 * Describes one loudspeaker within a system group: ids, cabinet count, delay and gain settings,
 * off-axis options, display flags, per-cabinet mute and solo states, and per-view container edges.
 * Nested layout, aiming and property objects complete it. Clone builds a deep copy, so an edited
 * copy shares no mutable nested state with the source. The base class supplies the generated and
 * mechanical ids, and Clone copies those too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.MELDAVEL;
using CommonSgfEnums;
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.ArrayTemplate
{
    public class LoudSpeakerDTO : LoudSpeakerDTOBase, ICloneable
    {
        public string SystemGroupId { get; set; }
        public string RequestId { get; set; }
        public string SystemGroupLoudSpeakerName { get; set; }
        public int NoOfCabinets { get; set; }
        public double Delay { get; set; }
        public bool LockDelay { get; set; }
        public string Amplifier { get; set; }
        public double InputGain { get; set; }
        public string Boundary { get; set; }
        public double Offset { get; set; }
        public int Position { get; set; }
        public SubWooferOrientation Orientation { get; set; }
        /// <summary>
        /// Starts empty, and Clone turns a null list into an empty one, so copies always have a
        /// list.
        /// </summary>
        public List<AcousticUnitMuteSoloStateModel> CabinetsMuteSoloStates { get; set; } = [];
        /// <summary>
        /// Several display flags default to true, so a new instance starts collapsed, shows rays
        /// and impact points, and allows mixed products.
        /// </summary>
        public bool IsCollapsed { get; set; } = true;
        public bool ShowRays { get; set; } = true;
        public bool ShowImpactPoints { get; set; } = true;
        public bool IsMixProductsAllowed { get; set; } = true;
        public bool IsAutoSplayDisabled { get; set; }
        public bool IsMasterBypassEnabled { get; set; }
        public string Guid { get; set; }
        public HornOrientation HornOrientation { get; set; }
        public double OffAxisAngle { get; set; }
        public double OffAxisVAngle { get; set; }
        public bool IsOffAxisEnabled { get; set; }
        public bool IsOffAxisPositive { get; set; } = true;
        /// <summary>
        /// Each outer key maps to an inner dictionary of named container edges; Clone rebuilds both
        /// levels with fresh dictionaries.
        /// </summary>
        public Dictionary<string, Dictionary<string, ContainerEdge>> ViewPoints { get; set; } = new();
        public bool IsPatchesNeeded { get; set; }
        /// <summary>
        /// Layout, aiming and properties are created eagerly because Clone calls Clone on each
        /// without a null check, so all three must be non-null before cloning.
        /// </summary>
        public LoudSpeakerLayout LoudSpeakerLayout { get; set; } = new LoudSpeakerLayout();
        public LoudSpeakerAiming LoudSpeakerAiming { get; set; } = new LoudSpeakerAiming();
        public LoudSpeakerProperties LoudSpeakerProperties { get; set; } = new LoudSpeakerProperties();

        public object Clone()
        {
            var loudSpeakerDTO = new LoudSpeakerDTO
            {
                SystemGroupId = SystemGroupId,
                GeneratedLoudSpeakerId = GeneratedLoudSpeakerId, // Base
                UniqueMechanicalId = UniqueMechanicalId, // Base
                RequestId = RequestId,
                SystemGroupLoudSpeakerName = SystemGroupLoudSpeakerName,
                LoudSpeakerLayout = (LoudSpeakerLayout)LoudSpeakerLayout.Clone(),
                LoudSpeakerAiming = (LoudSpeakerAiming)LoudSpeakerAiming.Clone(),
                LoudSpeakerProperties = (LoudSpeakerProperties)LoudSpeakerProperties.Clone()
            };
            // Each mute/solo state is cloned on its own; a null list yields an empty one, but a
            // null element inside it would throw.
            loudSpeakerDTO.CabinetsMuteSoloStates = CabinetsMuteSoloStates?.Select(x => (AcousticUnitMuteSoloStateModel)x.Clone()).ToList() ?? [];
            loudSpeakerDTO.IsCollapsed = IsCollapsed;
            loudSpeakerDTO.ShowRays = ShowRays;
            loudSpeakerDTO.ShowImpactPoints = ShowImpactPoints;
            loudSpeakerDTO.NoOfCabinets = NoOfCabinets;
            loudSpeakerDTO.Delay = Delay;
            loudSpeakerDTO.LockDelay = LockDelay;
            loudSpeakerDTO.Amplifier = Amplifier;
            loudSpeakerDTO.InputGain = InputGain;
            loudSpeakerDTO.Boundary = Boundary;
            loudSpeakerDTO.Offset = Offset;
            loudSpeakerDTO.Position = Position;
            loudSpeakerDTO.Orientation = Orientation;
            loudSpeakerDTO.IsMixProductsAllowed = IsMixProductsAllowed;
            loudSpeakerDTO.IsAutoSplayDisabled = IsAutoSplayDisabled;
            loudSpeakerDTO.IsMasterBypassEnabled = IsMasterBypassEnabled;
            loudSpeakerDTO.Guid = Guid;
            loudSpeakerDTO.HornOrientation = HornOrientation;
            loudSpeakerDTO.OffAxisAngle = OffAxisAngle;
            loudSpeakerDTO.OffAxisVAngle = OffAxisVAngle;
            loudSpeakerDTO.IsOffAxisEnabled = IsOffAxisEnabled;
            loudSpeakerDTO.IsOffAxisPositive = IsOffAxisPositive;
            // The copy gets a fresh dictionary before the loop fills it; the source's ViewPoints
            // must be non-null, since a foreach over null throws.
            loudSpeakerDTO.ViewPoints = new();
            loudSpeakerDTO.IsPatchesNeeded = IsPatchesNeeded;
            foreach (var kvp in ViewPoints)
            {
                var surroundViewNameToContainerEdgesDict = new Dictionary<string, ContainerEdge>();
                foreach (var item in kvp.Value)
                {
                    // Each edge is cloned, so editing an edge in the copy leaves the source's edge
                    // untouched; a null edge value would throw here.
                    surroundViewNameToContainerEdgesDict[item.Key] = (ContainerEdge)item.Value.Clone();
                }
                loudSpeakerDTO.ViewPoints[kvp.Key] = surroundViewNameToContainerEdgesDict;
            }
            return loudSpeakerDTO;
        }
    }
}
