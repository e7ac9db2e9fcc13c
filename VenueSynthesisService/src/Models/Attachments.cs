namespace VenueSynthesisService.Models
{
    /// <summary>
    /// Boundary a loudspeaker array is attached to; a new array starts with none.
    /// </summary>
    public enum Attachments
    {
        None
    }
}
