/*
 * Immutable accessory record holding an index, display name, numeric type and angle, all set only
 * through the constructor.
 */
using System;

namespace PredictionQRCode.Models
{
    public class Accessories
    {
        public int Index { get; private set; }

        public string DisplayName { get; private set; }

        public int Type { get; private set; }

        public float Angle { get; private set; }

        public Accessories(int index, string displayName, int type, float angle)
        {
            Index = index;
            DisplayName = displayName;
            Type = type;
            Angle = angle;
        }
    }
}
