using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MechEngLib
{
    /// <summary>
    /// How the markers of a label are placed: at the right end point, at the CoG between the two
    /// end points, or one per pair of points.
    /// </summary>
    public enum LabelData_Type { LEFT_END_POINTS_COORDINATE, MIDDLE_COORDINATE, EVEN_COORDINATE }

    /// <summary>
    /// A label drawn on a unit; an empty text shows the unit's id.
    /// </summary>
    public class _LabelData
    {
        public string label_text;
    }

    /// <summary>
    /// Display properties of a product: shadowSpecial "HORZ" keeps its label shadow horizontal.
    /// </summary>
    public class _ConfigProperties
    {
        public string shadowSpecial;
    }

    public partial class UnitModel
    {
        public HashSet<_LabelData> labels = new HashSet<_LabelData>();
        public bool COGRotationIndependent;
        public string id => ProductId;
        public float AngleIncludeSubAngleRad => MathHelper.Deg2Rad(AngleAbsolute + TotalAngle);

        /// <summary>
        /// A new label also selects the rigging config of products whose config depends on the
        /// angle, which is why callers that must keep the config save and restore it.
        /// </summary>
        private void setAngleLabel(float value)
        {
            angleLabel = value;
            int configId = 0;
            if (ProductId != null && ArrayModel.UpdateConfigIdIfDependentOnAngleLabel(this, ref configId))
            {
                config = configId;
            }
        }
    }

    public static class RelatedAlgorithms
    {
        /// <summary>
        /// Rotates the points counterclockwise by angle radians about the origin.
        /// </summary>
        public static PointF[] MultiplyByRotationMatrix(PointF[] points, float angle) => points.Select(p => MultiplyByRotationMatrix(p, angle)).ToArray();

        public static PointF MultiplyByRotationMatrix(PointF point, float angle) =>
            new PointF((float)(point.X * Math.Cos(angle) - point.Y * Math.Sin(angle)), (float)(point.X * Math.Sin(angle) + point.Y * Math.Cos(angle)));
    }

    public static class LabelRelatedShapes
    {
        /// <summary>
        /// End points of the line a label's markers sit on: the top edge of the unit, from its rear
        /// corner to its front corner. Frame labels sit on the given frame or bar unit.
        /// </summary>
        public static PointF[] GetGeometryForOrangeCircles(UnitModel unit, UnitModel frame = null)
        {
            float depth = ProductStore.GetDepth((frame ?? unit).ProductId);
            return new[] { new PointF(-depth, 0), new PointF(0, 0) };
        }
    }

    public static class MEUtility
    {
        /// <summary>
        /// Marker layout of a label: a rotation-independent label sits at the end point, a text
        /// naming several parts ("A, B") gets one marker per point pair, any other one marker at
        /// the CoG.
        /// </summary>
        public static LabelData_Type GetCOGData(string labelText, ref PointF cog, bool cogRotationIndependent)
        {
            if (cogRotationIndependent)
            {
                return LabelData_Type.LEFT_END_POINTS_COORDINATE;
            }
            return labelText.Contains(',') ? LabelData_Type.EVEN_COORDINATE : LabelData_Type.MIDDLE_COORDINATE;
        }
    }
}
