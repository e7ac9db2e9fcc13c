/*
 * Acts as a shared event hub: components subscribe to the public events, and any code holding the
 * hub raises one by calling the matching Fire or On method, which forwards its sender and
 * arguments to that event's handlers. Every event is a plain EventHandler, so typed arguments such
 * as SPLEventArgs reach subscribers as EventArgs and must be cast back. Raising is synchronous:
 * handlers run on the caller's thread in subscription order, and an exception in one stops the
 * rest and returns to the caller.
 */
using System;
using Infrastructure.Interfaces;

namespace Infrastructure.Events
{
    public class PredictionEvents : IPredictionEvents
    {
        /// <summary>
        /// Each event has no subscribers until something attaches, and the ?.Invoke in every raiser
        /// makes raising with none a no-op rather than a NullReferenceException.
        /// </summary>
        public event EventHandler VenueChanged;
        public event EventHandler AcousticsDataChanged;
        public event EventHandler ProjectSettingsChagned;
        public event EventHandler SPLChanged;
        public event EventHandler InitiateSPL;
        public event EventHandler TwoDPlanesChanged;
        public event EventHandler AddCorner;
        public event EventHandler ActiveTabChanged;
        public event EventHandler AcousticActiveModeChanged;
        public event EventHandler InitiateLoadArray;
        public event EventHandler CircuitGroupingChanged;
        public event EventHandler PropertiesChanged;
        public event EventHandler AutoSplayAnglesChanged;
        public event EventHandler OnDelayChanged;
        public event EventHandler LoadArrayOutputReceived;
        public event EventHandler PostProcessing2dSpl;
        public event EventHandler PostProcessing3dSpl;
        public event EventHandler RefreshLimitIndication;
        public event EventHandler HighlightRaysForCircuit;
        public event EventHandler ClearQuickSpl;
        public event EventHandler ClearBoundaryPlanes;
        public event EventHandler SystemGroupDeleted;
        public event EventHandler HideStateChanged;
        public event EventHandler OnImport;
        public event EventHandler FileSaveProgressChanged;

        public void FireVenueChangedEvent(object sender, EventArgs eventArgs)
        {
            VenueChanged?.Invoke(sender, eventArgs);
        }

        public void FireAcousticChangedEvent(object sender, EventArgs eventArgs)
        {
            AcousticsDataChanged?.Invoke(sender, eventArgs);
        }

        public void FireProjectSettingsChangedEvent(object sender, EventArgs eventArgs)
        {
            ProjectSettingsChagned?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// The parameter type fixes what callers can send, but subscribers see only EventArgs and
        /// must cast to SPLEventArgs to read the array ids or flags.
        /// </summary>
        public void FireSPLChangedEvent(object sender, SPLEventArgs eventArgs)
        {
            SPLChanged?.Invoke(sender, eventArgs);
        }

        public void FireInitiateSPLEvent(object sender, InitiateSPLEventArgs eventArgs)
        {
            InitiateSPL?.Invoke(sender, eventArgs);
        }

        public void FireTwoDPlanesChangedEvent(object sender, TwoDPlanesEventArgs eventArgs)
        {
            TwoDPlanesChanged?.Invoke(sender, eventArgs);
        }

        public void FireAddCornerEvent(object sender, EventArgs eventArgs)
        {
            AddCorner?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Raises ActiveTabChanged; callers pass plain EventArgs, so no tab value travels with it.
        /// </summary>
        public void FireActvieTabChagneEvent(object sender, EventArgs eventArgs)
        {
            ActiveTabChanged?.Invoke(sender, eventArgs);
        }

        public void FireAcousticActiveModeChangedEvent(object sender, EventArgs eventArgs)
        {
            AcousticActiveModeChanged?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Handlers receive a LoadArraysRequestEventArgs holding the system group array ids, the
        /// undo redo action name and the reload flag.
        /// </summary>
        public void FireInitiateLoadArrayEvent(object sender, LoadArraysRequestEventArgs eventArgs)
        {
            InitiateLoadArray?.Invoke(sender, eventArgs);
        }

        public void FireCircuitGroupingChangedEvent(object sender, CircuitChangedEventArgs eventArgs)
        {
            CircuitGroupingChanged?.Invoke(sender, eventArgs);
        }

        public void FirePropertiesChangedEvent(object sender, PropertiesEventArgs eventArgs)
        {
            PropertiesChanged?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Takes the same PropertiesEventArgs as FirePropertiesChangedEvent but raises
        /// AutoSplayAnglesChanged, so the two sets of subscribers stay separate.
        /// </summary>
        public void FireAutoSplayAnglesChangedEvent(object sender, PropertiesEventArgs eventArgs)
        {
            AutoSplayAnglesChanged?.Invoke(sender, eventArgs);
        }

        public void FireOnDelayChangedEvent(object sender, DelayEventArgs eventArgs)
        {
            OnDelayChanged?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Unlike the other raisers this one is named On..., yet it only raises
        /// LoadArrayOutputReceived with a LoadArraysResponseEventArgs.
        /// </summary>
        public void OnLoadArrayOutputReceived(object sender, LoadArraysResponseEventArgs eventArgs)
        {
            LoadArrayOutputReceived?.Invoke(sender, eventArgs);
        }

        public void FirePostProcessing2dSpl(object sender, EventArgs eventArgs)
        {
            PostProcessing2dSpl?.Invoke(sender, eventArgs);
        }

        public void FirePostProcessing3dSpl(object sender, EventArgs eventArgs)
        {
            PostProcessing3dSpl?.Invoke(sender, eventArgs);

        }

        public void FireRefreshLimitIndication(object sender, LimitIndicationEventArgs eventArgs)
        {
            RefreshLimitIndication?.Invoke(sender, eventArgs);
        }

        public void FireHighlightRays(object sender, HighlightRaysEventArgs eventArgs)
        {
            HighlightRaysForCircuit?.Invoke(sender, eventArgs);
        }


        /// <summary>
        /// ClearQuickSpl and ClearBoundaryPlanes both take ArrayChangedEventArgs, but a subscriber
        /// to one is not called when the other is raised.
        /// </summary>
        public void FireClearQuickSpl(object sender, ArrayChangedEventArgs eventArgs)
        {
            ClearQuickSpl?.Invoke(sender, eventArgs);
        }

        public void FireClearBoundaryPlanes(object sender, ArrayChangedEventArgs eventArgs)
        {
            ClearBoundaryPlanes?.Invoke(sender, eventArgs);
        }

        public void FireSystemGroupDeleted(object sender, EventArgs eventArgs)
        {
            SystemGroupDeleted?.Invoke(sender, eventArgs);
        }

        public void FireTagsHideAndSoloStateChanged(object sender, TagsObjectsHideStateEventArgs eventArgs)
        {
            HideStateChanged?.Invoke(sender, eventArgs);
        }
        public void FireOnImport(object sender, ImportEventArgs eventArgs)
        {
            // Handlers receive this hub as sender; the sender argument passed in is not forwarded.
            OnImport?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Carries a ProgressEventArgs whose Progress value is passed through unchanged.
        /// </summary>
        public void FireFileSaveProgressChanged(object sender, ProgressEventArgs eventArgs)
        {
            FileSaveProgressChanged?.Invoke(sender, eventArgs);
        }
    }
}
