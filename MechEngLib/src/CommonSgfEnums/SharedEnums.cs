/*
 * Holds one shared integer constant and nothing else.
 */
namespace CommonSgfEnums
{
    public class SharedEnums
    {
        public const int JustForExample = 333; 
    }
}
