/*
 * Values start at 1, so default(Theme), which is 0, names no member.
 */
namespace Utilities
{
    public enum Theme
    {
        Light = 1,
        Dark = 2,
        Auto = 3
    }
}
