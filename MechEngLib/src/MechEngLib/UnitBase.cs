/*
 * Capability interfaces that unit types can implement to expose 2D PointF positions: ground
 * points, a top rear connection, a pull-back point and an acoustic center.
 */
using System;



namespace MechEngLib
{
	using System.Drawing;
	using Newtonsoft.Json;
	using WidthPropertyValue = System.Single;
	using BarLengthObjectType = System.Single;
	using DragNRotateFrameType = System.Single;
	using RotatedFrameType = System.Single;
	using HorizAngleDifferenceFrameType = System.Single;
	using BarYPosType = System.Single;

	public interface IGroundUnit
	{
		PointF[] GetGroundPoints();
	}

	public interface IHasRearConnection
	{
		/// <summary>
		/// Nullable return lets an implementer report that no top rear connection point exists.
		/// </summary>
		PointF? GetTopRearConnectionPoint();
	}

	public interface IPullBack
	{
		PointF GetPullBackPoint();
	}

	public interface IHasAcousticCenter
	{
		PointF GetAcousticCenterPoint();
	}
}
