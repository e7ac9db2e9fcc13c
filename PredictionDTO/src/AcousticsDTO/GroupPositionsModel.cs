/*
 * Holds group positions, spacing and rotation angle. GroupPositions starts as an empty list rather
 * than null.
 */
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO;

public class GroupPositionsModel
{
    public List<double> GroupPositions { get; set; } = new();
    public double Spacing { get; set; } 
    public double RotationAngle { get; set; }
}
