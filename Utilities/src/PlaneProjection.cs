namespace Utilities
{
    /// <summary>
    /// Enum to specify projection plane for speaker
    /// </summary>
    public enum PlaneProjection
    {
        /// <summary>
        /// Values start at 1, so default(PlaneProjection) (0) is not a named plane.
        /// </summary>
        ZAxis = 0x1,                //speaker is projected in Z plane        
        YAxis = 0x2,                //speaker is projected in Y plane        
        XAxis = 0x3               //speaker is projected in X plane           
    };
}
