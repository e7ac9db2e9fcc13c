using System;

namespace MechEngLib
{
	using WidthPropertyValue = System.Single;
	using BarLengthObjectType = System.Single;
	using DragNRotateFrameType = System.Single;
	using RotatedFrameType = System.Single;
	using HorizAngleDifferenceFrameType = System.Single;
	using BarYPosType = System.Single;


}
