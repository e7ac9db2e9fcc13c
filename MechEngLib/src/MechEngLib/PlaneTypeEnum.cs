/*
 * Plane kinds Listening, Virtual and Architectural, numbered 0 to 2 implicitly.
 */
namespace MechEngLib
{
	public enum PlaneTypeEnum { Listening, Virtual, Architectural };
}
