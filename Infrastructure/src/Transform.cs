/*
 * Two transform kinds, Move and Rotate, numbered 0 and 1.
 */
namespace Infrastructure
{
    public enum Transform
    {
        Move,
        Rotate
    }
}
