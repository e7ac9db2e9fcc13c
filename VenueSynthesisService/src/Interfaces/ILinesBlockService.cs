using PredictionDTO.GCFThreeJS;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Interface to manage geometry related data.
/// In a way to do multiple database operations within the same transaction.
/// </summary>
public interface ILinesBlockService
{
    /// <summary>
    /// Deletes the blocks.
    /// </summary>
    /// <param name="blockIds">The block ids.</param>
    void DeleteBlocks(IEnumerable<string> blockIds);

    /// <summary>
    /// Updates the block property.
    /// </summary>
    /// <param name="assetIds">The asset ids to be updated.</param>
    /// <param name="propertyKey">The key.</param>
    /// <param name="propertyValue">The value.</param>
    void UpdateBlockProperty(List<string> assetIds, string propertyKey, string propertyValue);

    /// <summary>
    /// Gets the block ids by tag ids.
    /// </summary>
    /// <param name="tagIds">The tag ids.</param>
    /// <returns>Block Ids.</returns>
    List<string> GetBlockIdsByTagIds(List<string> tagIds);

    /// <summary>
    /// Gets the block details for the given block id.
    /// </summary>
    /// <param name="blockId">block id.</param>
    /// <returns>block details.</returns>
    Block GetBlock(string blockId);

    /// <summary>
    /// Gets the tag ids of the block ids.
    /// </summary>
    /// <param name="blockIds">list of block ids.</param>
    /// <returns>tags.</returns>
    List<string> GetTagIdsByBlockIds(IEnumerable<string> blockIds);

    /// <summary>
    /// Gets the blocks with the given block ids.
    /// </summary>
    /// <param name="blockIds">list block ids.</param>
    /// <returns>blocks information.</returns>
    Dictionary<string, Block> GetBlocks(List<string> blockIds);

    /// <summary>
    /// Transforms the block.
    /// </summary>
    /// <param name="block">Updated block data.</param>
    void TransformBlock(Block block);

    /// <summary>
    /// Hides the specified block.
    /// </summary>
    /// <param name="blockId">The id of block to be hidden.</param>
    /// <param name="value">The value.</param>
    void HideBlock(string blockId, bool value);

    /// <summary>
    /// Clears all blocks and sets the faces bearing count and special geometry numeric Id to the zero.
    /// </summary>
    void ClearBlocks();

    /// <summary>
    /// A service function to cut and paste blocks.
    /// </summary>
    /// <param name="blocks">cut blocks.</param>
    /// <returns>copied blocks.</returns>
    Dictionary<string, Block> PasteBlocks(Dictionary<string, Block> blocks);
}
