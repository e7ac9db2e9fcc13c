namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Arrays the delay optimizer runs on, with each inside-out array paired to its linked array.
    /// </summary>
    public class DelayOptimizerInput
    {
        public List<string> SystemGroupArrayIds { get; set; } = new();
        public Dictionary<string, string> InsideOutSystemGroupArrayIds { get; set; } = new();
    }
}
