/*
 * Unit system choice; METRIC is 1, so IMPERIAL is 2.
 */
namespace Infrastructure
{
    public enum MeasuringUnitType
    {
        METRIC = 1, 
        IMPERIAL
    }
}
