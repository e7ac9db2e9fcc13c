namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling UndoRedo operations
    /// </summary>
    public interface IUndoRedoHandler
    {
        /// <summary>
        /// Undo and redo take the serialized request body.
        /// </summary>
        void UndoRequest(string body);
        void RedoRequest(string body);
        void SendUndoRedoDetailsToFE(string pageType);
        void SendCurrentSnapshot();
        /// <summary>
        /// Used when the application reloads, to send the venue snapshot again.
        /// </summary>
        void SendVenueSnapshotForReloadApplication();
    }
}
