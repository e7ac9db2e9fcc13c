/*
 * Exposes the 3D view display toggles by passing each call straight through to the injected
 * view-options service. The handler keeps no option state of its own, so every read or write
 * reflects whatever that service currently holds.
 */
using Infrastructure.Interfaces;
using PredictionDTO.Settings;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers;

public class ThreeDSpaceViewOptionsHandler : IThreeDSpaceViewOptionsHandler
{
    /// <summary>
    /// This is the only collaborator, and all option reads and writes go through it.
    /// </summary>
    private readonly IThreeDSpaceViewOptionsService _threeDSpaceViewOptionsService;

    public ThreeDSpaceViewOptionsHandler(IThreeDSpaceViewOptionsService threeDSpaceViewOptionsService)
    {
        _threeDSpaceViewOptionsService = threeDSpaceViewOptionsService;
    }

    /// <summary>
    /// Returns the service's options object as it is, with no copying or defaulting here.
    /// </summary>
    public ThreeDSpaceViewOptions GetThreeDSpaceViewOptions()
    {
        return _threeDSpaceViewOptionsService.GetThreeDSpaceViewOptions();
    }

    public void SetShowAudiencePlanes(bool showAudiencePlanes)
    {
        _threeDSpaceViewOptionsService.SetShowAudiencePlanes(showAudiencePlanes);
    }

    public void SetShowGridLine(bool showGridLine)
    {
        _threeDSpaceViewOptionsService.SetShowGridLine(showGridLine);
    }

    public void SetShowPlaneEdges(bool showPlaneEdges)
    {
        _threeDSpaceViewOptionsService.SetShowPlaneEdges(showPlaneEdges);
    }

    public void SetShowSplFlags(bool showSplFlags)
    {
        _threeDSpaceViewOptionsService.SetShowSplFlags(showSplFlags);
    }

    public void SetShowTapeMeasurements(bool showTapeMeasurements)
    {
        _threeDSpaceViewOptionsService.SetShowTapeMeasurements(showTapeMeasurements);
    }

    public void SetShowVenueAxis(bool showVenueAxis)
    {
        _threeDSpaceViewOptionsService.SetShowVenueAxis(showVenueAxis);
    }
    
    /// <summary>
    /// Like the Show setters, this forwards a plain on/off flag to the service unchanged.
    /// </summary>
    public void SetTransparencyMode(bool transparencyMode)
    {
        _threeDSpaceViewOptionsService.SetTransparencyMode(transparencyMode);
    }

    public void SetUseTagColorsForPlanes(bool useTagColorsForPlanes)
    {
        _threeDSpaceViewOptionsService.SetUseTagColorsForPlanes(useTagColorsForPlanes);
    }
}
