/*
 * Two explicit values: FrequencyRange is 1, InduvidualFrequency is 2.
 */
namespace Infrastructure
{
    public enum SPLvsDistanceFrequencyType
    {
        FrequencyRange = 1,
        InduvidualFrequency = 2
    }
}
