/*
 * Measures loudspeaker arrays from their stored front-view outlines. Each query looks up an array
 * id in the shared ViewPoints store, takes the first ContainerEdge under its "FRONT_VIEW" entry,
 * and compares that box's X extents. Angles are folded back toward the −180..180 range separately.
 */
using Common.MELDAVEL;
using System;
using System.Linq;

namespace Common;

public sealed class ArrayInfoCalc
{
    /// <summary>
    /// Spans from the first position's right edge to the last position's left edge: maxX 2.5 and
    /// minX −1.5 give 4.0.
    /// </summary>
    public static float GetSumOfLeftHalfAndRightHalf(string loudSpeakerIdOfFirstPosition, string loudSpeakerIdOfLastPosition)
    {
        float sumOfLeftAndRightHalf = 0;
        // If either id or either "FRONT_VIEW" entry is missing, the result stays 0. An empty
        // front-view dictionary makes First() throw.
        if (ViewPoints.TryGetValue(loudSpeakerIdOfFirstPosition, out var viewPointsOfFirstPosition) &&
            ViewPoints.TryGetValue(loudSpeakerIdOfLastPosition, out var viewPointsOfLastPosition) &&
            viewPointsOfFirstPosition.TryGetValue("FRONT_VIEW", out var firstPositionFrontView) &&
            viewPointsOfLastPosition.TryGetValue("FRONT_VIEW", out var lastPositionFrontView))
        {
            sumOfLeftAndRightHalf = Math.Abs(firstPositionFrontView.First().Value.GetMaxX() -
                                    lastPositionFrontView.First().Value.GetMinX());
        
        }

        return sumOfLeftAndRightHalf;
    }

    /// <summary>
    /// Horizontal extent of one array's first front-view box, or 0 if it is not stored.
    /// </summary>
    public static float GetWidthOfArray(string loudSpeakerId)
    {
        float width = 0;
        if (ViewPoints.TryGetValue(loudSpeakerId, out var viewPoints) &&
           viewPoints.TryGetValue("FRONT_VIEW", out var frontViewOfFirstPosition))
        {   
            width =  Math.Abs(frontViewOfFirstPosition.First().Value.GetMaxX() -
                    frontViewOfFirstPosition.First().Value.GetMinX());
        
        }

        return width;
    }
    
    /// <summary>
    /// Shifts by 360 at most once: 270 becomes −90 and −200 becomes 160, but 600 only reaches 240.
    /// </summary>
    public static double ComputeAngle(double angle)
    {
        if (angle > 180)
        {
            angle -= 360;
        }
        else if (angle < -180)
        {
            angle += 360;
        }

        return angle;
    }

    
}
