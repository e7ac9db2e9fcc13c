/*
 * Tag kinds; UNTAGGED is 0 and so is the enum's default.
 */
namespace Utilities
{
    public enum TagCategory
    {
        UNTAGGED = 0,
        TAG = 1,
        FOLDER = 2,
        Plane = 3,
        Line = 4,
        SpecialGeometry = 5,
        Block = 6,
    }

}
