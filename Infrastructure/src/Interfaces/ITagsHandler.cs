namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines methods for handling tags-related operations.
    /// </summary>
    public interface ITagsHandler
    {
        /// <summary>
        /// Creates a tag or folder.
        /// </summary>
        void CreateTagOrFolderRequest(string body);

        /// <summary>
        /// Renames a tag or folder.
        /// </summary>
        void RenameTagOrFolderRequest(string body);

        /// <summary>
        /// Hides a tag or folder.
        /// </summary>
        void HideTagOrFolderRequest(string body);

        /// <summary>
        /// Deletes a tag or folder.
        /// </summary>
        void DeleteTagOrFolderRequest(string body);

        /// <summary>
        /// Changes the color of a tag or folder.
        /// </summary>
        void ChangeColorRequest(string body);

        /// <summary>
        /// Moves tree view items.
        /// </summary>
        void MoveTreeViewItemsRequest(string body, string actionName);

        /// <summary>
        /// Toggles collapse/expand state of a folder.
        /// </summary>
        void FolderCollapseExpandRequest(string body, string actionName);

        /// <summary>
        /// Toggles the Solo state of a tag or folder.
        /// </summary>
        /// <param name="body">Tag id, action name and request id.</param>
        void SoloTagOrFolderRequest(string body);
    }
}
