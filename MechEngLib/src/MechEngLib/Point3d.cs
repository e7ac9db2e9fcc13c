/*
 * Mutable value type holding three double coordinates as public fields.
 */
namespace MechEngLib
{
	public struct Point3d
	{
		public double X;
		public double Y;
		public double Z;
	} //end struct
}
