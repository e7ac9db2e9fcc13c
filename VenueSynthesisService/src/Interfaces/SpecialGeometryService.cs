/*
 * Creates, edits, hides and deletes special geometry through the venue data access. Creating a
 * geometry also returns the current tag list from the geometry service, so the caller gets both in
 * one response. Property updates read the unit-conversion setting once and pass it to the data
 * access for every asset.
 */
using PredictionDTO.GCFThreeJS;
using VenueSynthesisDataAccess.Interfaces.Venue;

namespace VenueSynthesisService.Interfaces
{
    public class SpecialGeometryService : ISpecialGeometryService
    {
        private readonly IVSVenueDataAccess _venueDataAccess;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IGeometryService _geometryService;

        public SpecialGeometryService(IVSVenueDataAccess venueDataAccess, IAppSettingsService appSettingsService, IGeometryService geometryService)
        {
            _venueDataAccess = venueDataAccess;
            _appSettingsService = appSettingsService;
            _geometryService = geometryService;
        }

        public SpecialGeometryResponse CreateSpecialGeometryTrasaction(string modelName)
        {
            SpecialGeometry specialGeometry = _venueDataAccess.CreateSpecialGeometry(modelName);
            SpecialGeometryResponse specialGeometryResponse = new SpecialGeometryResponse
            {
                SpecialGeometry = specialGeometry,
                Tags = _geometryService.GetTags()
            };
            return specialGeometryResponse;
        }

        public void UpdateSpecialGeometryTrasaction(SpecialGeometry specialGeometry)
        {
            _venueDataAccess.UpdateSpecialGeometry(specialGeometry);
        }

        public void DeleteSpecialGeometryTrasaction(string specialGeometryId)
        {
            _venueDataAccess.DeleteSpecialGeometry(specialGeometryId);
        }

        public SpecialGeometry GetSpecialGeometry(string specialGeometryId)
        {
            return _venueDataAccess.GetSpecialGeometry(specialGeometryId);
        }

        /// <summary>
        /// The conversion flag is read once before the loop, so every asset in one call is updated
        /// under the same unit setting; the key and value are passed through unparsed.
        /// </summary>
        public void UpdateSpatPropertyTransaction(List<string> assetIds, string propertyKey, string propertyValue)
        {
            bool conversionRequired = _appSettingsService.UnitConversionRequired();
            foreach (string assetId in assetIds)
            {
                _venueDataAccess.UpdateSpecialGeometryProperty(assetId, propertyKey, propertyValue, conversionRequired);
            }
        }

        public void HideSpecialGeometry(string specialGeometryId, bool value)
        {
            _venueDataAccess.HideSpecialGeometry(specialGeometryId, value);
        }
    }
}
