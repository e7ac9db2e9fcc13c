using System.Drawing;

namespace MechEngLib
{
    /// <summary>
    /// Placed points of one unit in array coordinates: O origin (top connection), A top rear,
    /// B bottom rear, H bottom front, G CoG, L acoustic centre, S suspension or pull-back point,
    /// AB vector from the next unit's A to this B, Ga CoG of this unit and those it carries, P
    /// weight carried.
    /// </summary>
    public class GeometricData
    {
        public PointF O, A, B, H, G, L, S, AB, Ga;
        public float P;
    }

    /// <summary>
    /// Loads of a flown array: LoadL and LoadS on the front and rear suspension points, R and F
    /// the rear and front forces at each unit's joints, Rlv and Flv their magnitudes.
    /// </summary>
    public class LoadData
    {
        public float LoadL, LoadS;
        public PointF[] R, F;
        public float[] Rlv, Flv;
    }
}
