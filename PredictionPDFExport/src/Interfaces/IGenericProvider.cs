/*
 * Supplies the data for the generic array page. Most statistics come back as preformatted strings,
 * alongside configuration flags, box panel data, and the front, side and top-frame views as
 * strings. DPI_SCALE exposes a float scale factor next to these values.
 */
using PredictionDTO.FEResponse;
using System;
using System.Collections.Generic;

namespace PredictionPDFExport.Interfaces
{
    interface IGenericProvider
    {
        float DPI_SCALE { get; }

        string GetGroupName();

        string GetNumberOfBoxes();

        bool IsDualFrontBackOrQuad();

        bool HasSuspensionBar();

        /// <summary>
        /// Returns the per-box panel data as SuspendedOrGroundStackArrayPanelInfo items.
        /// </summary>
        List<SuspendedOrGroundStackArrayPanelInfo> GetBoxData();

        string GetArrayHeight();

        string GetArrayDepth();

        string GetTotalWeight();

        string GetFrontLoad();

        string GetRearLoad();

        string GetAttachmentPointSpan();

        String GetSuspensionPoint();

        string GetFrontRigPoint();

        string GetRearRigPoint();

        string GetExtensionBarOrientation();

        string GetExtensionBarPosition();

        string GetExtensionBarLocation();

        String GetArrayId();

        /// <summary>
        /// Reports whether the imperial unit system is in use.
        /// </summary>
        bool IsImperial();

        String GetCableWeight();

        String GetTopFrame();

        String GetBottomFrame();

        String GetPickPoint();

        String GetHornOrientation();

        /// <summary>
        /// The view getters return their content as strings rather than as images.
        /// </summary>
        String GetArrayFrontView();

        String GetArraySideView();

        String GetTopFrameView();

        String GetCaster();
    }
}
