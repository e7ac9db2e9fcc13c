/*
 * Defines a three-member enumeration whose members take default values zero, one, two.
 */
namespace Infrastructure
{
    public enum DirectSPLTrigger
    {
        DirectSpl, DelaySpread, MeldavelMapping
    }
}
