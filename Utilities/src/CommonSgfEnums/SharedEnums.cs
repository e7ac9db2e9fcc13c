/*
 * Declares one public integer constant in the CommonSgfEnums namespace.
 */
using Utilities;

namespace CommonSgfEnums
{
	public class SharedEnums
	{
		public const int JustForExample = 333;
	}
}
