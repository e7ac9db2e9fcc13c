namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Routes the prediction events to the SPL handlers; taken by injection so the router is built.
    /// </summary>
    public interface ISPLRouter
    {
    }
}
