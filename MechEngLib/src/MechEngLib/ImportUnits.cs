namespace MechEngLib
{
    /// <summary>
    /// UNKNOWN is -1 so 0 can stand for Inches; an unset field therefore reads as Inches, not
    /// unknown.
    /// </summary>
    public enum ImportUnits
    {
        UNKNOWN = -1,
        Inches = 0,
        Feet = 1,
        Yards = 2,
        Millimeters = 3,
        Centimeters = 4,
        Meters = 5
    }
}
