/*
 * Turns one imported GCF payload into a tagged ThreeJs scene that continues the numbering of the
 * geometry already loaded. The JSON in the event args is deserialized, and any DXF groups and
 * blocks on the request are merged in. It is then formatted with starting ids drawn from the
 * geometry, tag and venue services, and converted to the tagged model. Every resulting object id
 * is registered with the geometry service, and every tag is collapsed before the result is
 * returned. Intermediate objects and payload references are nulled as each stage finishes.
 */
using Infrastructure;
using Newtonsoft.Json;
using PredictionAdapter;
using PredictionDTO;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionVersionManager.Services;
using System.Collections.Generic;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Depends only on its four injected services and keeps no state of its own between imports.
    /// </summary>
    public class ImportService : IImportService
    {
        private readonly IThreeJsFormatter _formatter;
        private readonly IGeometryService _geometryService;
        private readonly IVenueService _venueService;
        private readonly ITagsService _tagsService;

        public ImportService(IThreeJsFormatter formatter, IGeometryService geometryService, IVenueService venueService, ITagsService tagsService)
        {
            _formatter = formatter;
            _geometryService = geometryService;
            _venueService = venueService;
            _tagsService = tagsService;
        }

        public ThreeJs ImportVenueTransaction(ACEDataStructure gcfEventArgs, ImportRequestData importRequestData, out ThreeJs threeJsWithDuplicateVertices, out Dictionary<string, string> gcfThreeJsPlaneIds)
        {
            Gcf gcf = JsonConvert.DeserializeObject<Gcf>(gcfEventArgs.Data);
            // Drops the args' reference to the raw JSON once parsed, so later code cannot read
            // Data again.
            gcfEventArgs.Data = null;

            // DXF imports carry groups and blocks separately; these replace whatever the
            // deserialized GCF held, and the request property is cleared so the same request
            // cannot apply them twice.
            if (importRequestData.DxfGcf != null)
            {
                gcf.Groups = importRequestData.DxfGcf.Groups;
                gcf.Blocks = importRequestData.DxfGcf.Blocks;
                importRequestData.DxfGcf = null;
            }

            ThreeJsFormatterArgs threeJsFormatterArgs = GetThreeJsFormattedData(importRequestData);
            ThreeJsOld threeJsOld = _formatter.GetThreeJS(gcf, threeJsFormatterArgs, out gcfThreeJsPlaneIds, out threeJsWithDuplicateVertices);
            gcf = null;

            ThreeJs threeJsWithTags = ThreeJsWithTagsUpdater.ConvertToThreeJsWithTags(threeJsOld, threeJsFormatterArgs.FileName);
            threeJsOld = null;
            threeJsFormatterArgs = null;

            // Registration must happen before the scene is returned so later id allocation on the
            // geometry service sees these objects.
            foreach (string objId in threeJsWithTags.ObjectIds)
            {
                _geometryService.AddObjectId(objId);
            }

            CollapseGroupsOnImport(threeJsWithTags);

            return threeJsWithTags;
        }

        /// <summary>
        /// Seeds each id counter one past the current maximum so imported items never reuse
        /// existing ids; for example a last vertex index of 41 gives VertexID 42. Convert.ToInt32
        /// throws OverflowException if the next index exceeds the int range.
        /// </summary>
        private ThreeJsFormatterArgs GetThreeJsFormattedData(ImportRequestData importRequestData)
        {
            ThreeJsFormatterArgs threeJsFormatterArgs = new ThreeJsFormatterArgs
            {
                VertexID = Convert.ToInt32(_geometryService.GetLastVertexIndex() + 1),
                PlainID = Convert.ToInt32(_geometryService.GetLastPlaneIndex() + 1),
                GroupID = _tagsService.GetNextTagId(),
                FileName = importRequestData.FileName,
                BlockId = _venueService.GetNextBlockIndex(),
            };

            return threeJsFormatterArgs;
        }

        /// <summary>
        /// Sets IsCollapsed on the tag objects inside threeJs itself, so the caller receives the
        /// scene with every group collapsed.
        /// </summary>
        private void CollapseGroupsOnImport(ThreeJs threeJs)
        {
            foreach (KeyValuePair<string, Tag> tagPair in threeJs.Tags)
            {
                tagPair.Value.IsCollapsed = true;
            }
        }
    }

    public class ImportRequestData
    {
        public string FileName { get; set; }
        public string ImportOperationFrom { get; set; }
        /// <summary>
        /// Optional; when null the groups and blocks come only from the deserialized event payload.
        /// </summary>
        public Gcf DxfGcf { get; set; }

        public ImportRequestData(string fileName, string importOperationFrom, Gcf dxfGcf)
        {
            FileName = fileName;
            ImportOperationFrom = importOperationFrom;
            DxfGcf = dxfGcf;
        }
    }
}
