/*
 * Holds the identity, weight, center of gravity, limits and points that all units share. The
 * eight-argument constructor fills every field. The six-argument one leaves the rear limit and
 * point B null, which callers see through GetPointB.
 */
using System.Drawing;

namespace MechEngLib
{
    public class BaseUnit
    {
        public string m_Id{ get; }
        public string m_Name{ get; }
        public PointF m_CoG{ get; }
        public float m_M{ get; }

        public float? m_LimitFront{ get; }
        public PointF m_H{ get; }

        public float? m_LimitRear{ get; }
        public PointF? m_B{ get; }

        /// <summary>
        /// Point B is stored as given, so callers that pass new PointF() get the origin back, not
        /// null.
        /// </summary>
        public BaseUnit(string id, string name, PointF cog, float weight, float limitFront, float limitRear, PointF PointB,
            PointF PointH){
            m_Id = id;
            m_Name = name;
            m_CoG = cog;
            m_M = weight;
            m_LimitFront = limitFront;
            m_H = PointH;
            m_LimitRear = limitRear;
            m_B = PointB;
        }

        /// <summary>
        /// m_LimitRear and m_B are never assigned here, so they stay null; GetPointB returns null
        /// for units built this way.
        /// </summary>
        public BaseUnit(string id, string name, PointF cog, float weight, float limitFront, PointF PointH){
            m_Id = id;
            m_Name = name;
            m_CoG = cog;
            m_M = weight;
            m_LimitFront = limitFront;
            m_H = PointH;
        }

        public float GetWeight() {
            return m_M;
        }

        public PointF? GetPointB() {
            return m_B;
        }

        public PointF GetPointH() {
            return m_H;
        }

    }
}
