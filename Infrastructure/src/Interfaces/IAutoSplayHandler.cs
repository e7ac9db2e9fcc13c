namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines methods for handling auto splay.
    /// </summary>
    public interface IAutoSplayHandler
    {
        /// <summary>
        /// Adds a auto splay point
        /// </summary>
        /// <param name="content">AutoSplay Point Object</param>
        void AddAutoSplayPointRequest(string content);
        /// <summary>
        /// Updates a auto splay point
        /// </summary>
        /// <param name="content">AutoSplay Point Object</param>
        void UpdateAutoSplayPointRequest(string content);
        /// <summary>
        /// Removes a auto splay point
        /// </summary>
        /// <param name="content">AutoSplay Point Object Id</param>
        void RemoveAutoSplayPointRequest(string content);
        /// <summary>
        /// Send multiple auto splay points to publish
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array id</param>
        void SendAutoSplayPoints(string systemGroupArrayId);
    }
}
