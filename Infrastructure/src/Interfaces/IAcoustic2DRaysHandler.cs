namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines methods for handling Acoustic 2D rays.
    /// </summary>
    public interface IAcoustic2DRaysHandler
    {
        /// <summary>
        /// Updates the specified angle for an acousting 2d ray and processes the additional data it carries.
        /// </summary>
        /// <remarks>This method processes the provided angle along with its associated data (entities)
        /// and performs necessary actions based on the specified action type.</remarks>
        /// <param name="body">raySoloToggleAcousting2DDto serialized object.</param>
        /// <param name="action">The type of action to perform. Supported values are "toggleAcousting2dRaySolo", "toggleAcousting2dRayHide"</param>
        /// <param name="requestId">Id to be set as UndoRedoActionId</param>
        void UpdateAngle(string body, string action, string requestId);
    }
}
