using System.IO;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// Helpers for converting strings.
    /// </summary>
    public static class StringExtensions
    {
        //Extension method on string returning a MemoryStream
        public static MemoryStream GetMemoryStream(this string message)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(message));
        }
    }
}
