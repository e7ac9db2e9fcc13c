/*
 * String keys for special-object properties such as widths, initial position and angle, and
 * range-finder coordinates. Being const, each value is copied at compile time into every assembly
 * that uses it, so changing a string requires rebuilding those assemblies.
 */
namespace Utilities
{
    public class SocPropertyConstants
    {
        public const string Discretization = "discretization";
        public const string FrontWidth = "frontWidth";
        public const string RearWidth = "rearWidth";
        public const string SoName = "specialObjectName";
        public const string SoType = "specialObjectType";
        public const string InitAngle = "initAngle";
        public const string InitX = "initX";
        public const string InitY = "initY";
        public const string InitZ = "initZ";
        public const string RangeFinderX = "rangeFinderX";
        public const string RangeFinderZ = "rangeFinderZ";
        public const string RangeFinderXName = "rangeFinderXName";
        public const string RangeFinderZName = "rangeFinderZName";
        public const string Width = "width";
        public const string DescribedAngle = "describedAngle";
        public const string IsRevolution = "isRevolution";
        public const string PerpendicularLength = "perpendicularLength";
    }
}
