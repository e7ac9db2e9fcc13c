/*
 * Thin wrapper: true when text is null or has zero length.
 */
namespace Utilities
{
    public static class TextHelper
    {
        public static bool IsNullOrEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
