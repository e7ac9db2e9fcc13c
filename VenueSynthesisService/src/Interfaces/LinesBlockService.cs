/*
 * Manages line blocks in the venue store: deleting, reading, hiding, transforming, adding and
 * pasting them, and editing one named property at a time. Most methods pass straight to the venue
 * data access; the logic here is the property switch and the id renumbering done on paste.
 * Position edits follow the app setting that decides whether incoming values are in feet and must
 * be converted to meters.
 */
using PredictionDTO.GCFThreeJS;
using System.Collections.Generic;
using VenueSynthesisDataAccess.Interfaces.Venue;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    public class LinesBlockService : ILinesBlockService
    {
        private readonly IVSVenueDataAccess _venueDataAccess;
        private readonly IAppSettingsService _appSettingsService;

        public LinesBlockService(IVSVenueDataAccess venueDataAccess, IAppSettingsService appSettingsService)
        {
            _venueDataAccess = venueDataAccess;
            _appSettingsService = appSettingsService;
        }

        /// <summary>
        /// Deletes one id at a time in the order given; an exception from the data access stops the
        /// loop, leaving earlier ids already deleted.
        /// </summary>
        public void DeleteBlocks(IEnumerable<string> blockIds)
        {
            foreach (string blockId in blockIds)
            {
                _venueDataAccess.DeleteBlock(blockId);
            }
        }

        /// <summary>
        /// Applies the same key and value to every id in order through the private overload.
        /// </summary>
        public void UpdateBlockProperty(List<string> assetIds, string propertyKey, string propertyValue)
        {
            foreach (string assetId in assetIds)
            {
                UpdateBlockProperty(assetId, propertyKey, propertyValue);
            }
        }

        private void UpdateBlockProperty(string blockId, string propertyKey, string propertyValue)
        {
            Block block = _venueDataAccess.GetBlock(blockId);

            switch (propertyKey)
            {
                // Changing the tag both updates the block object and asks the data access to move
                // the block under the new tag.
                case "tagName":
                    block.TagId = propertyValue;
                    _venueDataAccess.MoveBlock(blockId, propertyValue);
                    break;
                case "posX":
                    // When conversion is required the value is treated as feet and converted to
                    // meters before TruncateValue; otherwise it is only truncated.
                    double valueX = _appSettingsService.UnitConversionRequired() ?
                          Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
                    block.X = valueX.TruncateValue();
                    break;
                case "posY":
                    double valueY = _appSettingsService.UnitConversionRequired() ?
                          Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
                    block.Y = valueY.TruncateValue();
                    break;
                case "posZ":
                    double valueZ = _appSettingsService.UnitConversionRequired() ?
                          Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
                    block.Z = valueZ.TruncateValue();
                    break;
                // Angles are stored as given, with no unit conversion and no truncation, unlike
                // the positions.
                case "HAngle":
                    block.HAngle = Convert.ToDouble(propertyValue);
                    break;
                case "VAngle":
                    block.VAngle = Convert.ToDouble(propertyValue);
                    break;
                case "RAngle":
                    block.RAngle = Convert.ToDouble(propertyValue);
                    break;
                default:
                    break;
            }
        }

        public List<string> GetBlockIdsByTagIds(List<string> tagIds)
        {
            return _venueDataAccess.GetBlockIdsByTagIds(tagIds);
        }

        public Block GetBlock(string blockId)
        {
            return _venueDataAccess.GetBlock(blockId);
        }

        public List<string> GetTagIdsByBlockIds(IEnumerable<string> blockIds)
        {
            return _venueDataAccess.GetTagIdsByBlockIds(blockIds);
        }

        public Dictionary<string, Block> GetBlocks(List<string> blockIds)
        {
            return _venueDataAccess.GetBlocks(blockIds);
        }

        public void TransformBlock(Block block)
        {
            _venueDataAccess.TransformBlock(block);
        }

        public void HideBlock(string blockId, bool value)
        {
            _venueDataAccess.HideBlock(blockId, value);
        }

        public void ClearBlocks()
        {
            _venueDataAccess.ClearBlocks();
        }

        /// <summary>
        /// Gives each incoming block a new sequential id from the store's next index; for example
        /// next index 7 and three blocks yields b_7, b_8, b_9. The returned dictionary holds the
        /// same block instances passed in, with their Id overwritten, keyed by the new ids.
        /// </summary>
        public Dictionary<string, Block> PasteBlocks(Dictionary<string, Block> blocks)
        {
            Dictionary<string, Block> clonedBlocks = new Dictionary<string, Block>();
            int nextBlockIndex = _venueDataAccess.GetNextBlockIndex();

            foreach (Block block in blocks.Values)
            {
                block.Id = "b_" + nextBlockIndex;
                clonedBlocks.Add(block.Id, block);
                nextBlockIndex++;
            }

            // Blocks are added only after all ids are assigned, so the store receives the final
            // keys.
            AddBlocks(clonedBlocks);

            return clonedBlocks;
        }

        public void AddBlocks(Dictionary<string,Block> blocks)
        {
            _venueDataAccess.AddBlocksCopy(blocks);
        }
    }
}
