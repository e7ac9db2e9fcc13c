/*
 * Declares the hub's 25 events and, below them, 25 methods that line up with the events in the
 * same order. Every event is a plain EventHandler, while many of the methods take a specific
 * EventArgs subtype. A subscriber therefore receives only EventArgs and must cast it to reach the
 * specific type's members, for example SPLEventArgs for SPLChanged or DelayEventArgs for
 * OnDelayChanged.
 */
using System;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Acts as a central hub for event publishing and subscription, allowing
    /// components to communicate without direct references to each other
    /// </summary>
    public interface IPredictionEvents
    {
        event EventHandler VenueChanged;
        event EventHandler AcousticsDataChanged;
        /// <summary>
        /// Paired with FireProjectSettingsChangedEvent; subscribers attach using the event name
        /// exactly as declared here.
        /// </summary>
        event EventHandler ProjectSettingsChagned;
        event EventHandler SPLChanged;
        event EventHandler InitiateSPL;
        event EventHandler TwoDPlanesChanged;
        event EventHandler AddCorner;
        event EventHandler ActiveTabChanged;
        event EventHandler AcousticActiveModeChanged;
        event EventHandler InitiateLoadArray;
        event EventHandler CircuitGroupingChanged;
        event EventHandler PropertiesChanged;
        event EventHandler AutoSplayAnglesChanged;
        event EventHandler OnDelayChanged;
        /// <summary>
        /// Paired with OnLoadArrayOutputReceived, the one method whose name has no Fire prefix.
        /// </summary>
        event EventHandler LoadArrayOutputReceived;
        event EventHandler PostProcessing2dSpl;
        event EventHandler PostProcessing3dSpl;
        event EventHandler RefreshLimitIndication;
        event EventHandler HighlightRaysForCircuit;
        event EventHandler ClearQuickSpl;
        event EventHandler ClearBoundaryPlanes;
        event EventHandler SystemGroupDeleted;
        /// <summary>
        /// Paired with FireTagsHideAndSoloStateChanged, whose name differs from this event's and
        /// whose argument type is TagsObjectsHideStateEventArgs.
        /// </summary>
        event EventHandler HideStateChanged;
        event EventHandler OnImport;
        event EventHandler FileSaveProgressChanged;

        void FireVenueChangedEvent(object sender, EventArgs eventArgs);
        void FireAcousticChangedEvent(object sender, EventArgs eventArgs);
        void FireProjectSettingsChangedEvent(object sender, EventArgs eventArgs);
        void FireSPLChangedEvent(object sender, SPLEventArgs eventArgs);
        void FireInitiateSPLEvent(object sender, InitiateSPLEventArgs eventArgs);
        void FireTwoDPlanesChangedEvent(object sender, TwoDPlanesEventArgs eventArgs);
        void FireAddCornerEvent(object sender, EventArgs eventArgs);
        void FireActvieTabChagneEvent(object sender, EventArgs eventArgs);
        void FireAcousticActiveModeChangedEvent(object sender, EventArgs eventArgs);
        void FireInitiateLoadArrayEvent(object sender, LoadArraysRequestEventArgs eventArgs);
        void FireCircuitGroupingChangedEvent(object sender, CircuitChangedEventArgs eventArgs);
        void FirePropertiesChangedEvent(object sender, PropertiesEventArgs eventArgs);
        /// <summary>
        /// Takes the same PropertiesEventArgs as FirePropertiesChangedEvent, so handlers of
        /// PropertiesChanged and AutoSplayAnglesChanged receive the same argument type.
        /// </summary>
        void FireAutoSplayAnglesChangedEvent(object sender, PropertiesEventArgs eventArgs);
        void FireOnDelayChangedEvent(object sender, DelayEventArgs eventArgs);
        void OnLoadArrayOutputReceived(object sender, LoadArraysResponseEventArgs eventArgs);
        void FirePostProcessing2dSpl(object sender, EventArgs eventArgs);
        void FirePostProcessing3dSpl(object sender, EventArgs eventArgs);
        void FireRefreshLimitIndication(object sender, LimitIndicationEventArgs eventArgs);
        void FireHighlightRays(object sender, HighlightRaysEventArgs eventArgs);
        /// <summary>
        /// Shares ArrayChangedEventArgs with FireClearBoundaryPlanes, so both clear events carry
        /// the same kind of array-change data.
        /// </summary>
        void FireClearQuickSpl(object sender, ArrayChangedEventArgs eventArgs);
        void FireClearBoundaryPlanes(object sender, ArrayChangedEventArgs eventArgs);
        void FireSystemGroupDeleted(object sender, EventArgs eventArgs);
        void FireTagsHideAndSoloStateChanged(object sender, TagsObjectsHideStateEventArgs eventArgs);
        void FireOnImport(object sender, ImportEventArgs eventArgs);
        void FireFileSaveProgressChanged(object sender, ProgressEventArgs eventArgs);
    }
}
