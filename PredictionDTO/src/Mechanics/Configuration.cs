/*
 * Describes how a unit sits in an array, for JSON exchange. UnitInArray carries product ids,
 * angles, orientation, position, an optional Config and an optional list of SuspensionPoints, and
 * it hides one suspension mode value from output. Config ties its extension bar orientation and
 * position to the extension bar count. SuspensionPoints has two subclasses, each holding one
 * nullable label number. UnitInArray.Clone also clones the Config and each suspension point, so
 * the copy shares neither.
 */
using Newtonsoft.Json;
using PredictionSystems;
using System;
using System.Collections.Generic;

namespace PredictionDTO.Mechanics
{
    public class UnitInArray : ICloneable
    {
        public string ProductId { get; set; }
        public double AngleLabel { get; set; }
        public int RollAngle { get; set; }
        [JsonProperty("config", NullValueHandling = NullValueHandling.Ignore)]
        public Config Config { get; set; }
        /// <summary>
        /// Defaults to 1, so it stays 1 when JSON has no "orientation" key.
        /// </summary>
        [JsonProperty("orientation")]
        public int Orientation { get; set; } = 1;
        [JsonProperty("suspensionPoints", NullValueHandling = NullValueHandling.Ignore)]
        public List<SuspensionPoints> SuspensionPoints { get; set; }
        public UnitType unitType { get; set; }
        public string ParentProductId { get; set; }
        [JsonProperty("position", NullValueHandling = NullValueHandling.Ignore)]
        public int Position { get; set; }
        /// <summary>
        /// Keeps the value exactly as set, including DoubleClamp.
        /// </summary>
        private ArrayFrameSuspensionType? arrayFrameSuspensionType;
        [JsonProperty("num_frame_bar", NullValueHandling = NullValueHandling.Ignore)]
        public int? FrameBarCount { get; set; }
        [JsonProperty("pick_point", NullValueHandling = NullValueHandling.Ignore)]
        public string PickPoint { get; set; }
        [JsonProperty("suspension_points_mode", NullValueHandling = NullValueHandling.Ignore)]
        public ArrayFrameSuspensionType? SuspensionPointsMode
        {
            // Reports DoubleClamp as null, so NullValueHandling.Ignore leaves the key out of JSON;
            // any other stored value is returned unchanged.
            get
            {
                return arrayFrameSuspensionType == ArrayFrameSuspensionType.DoubleClamp ? null : arrayFrameSuspensionType;
            }
            set
            {
                arrayFrameSuspensionType = value;
            }
        }
        public object Clone()
        {
            // MemberwiseClone copies every field, including the private suspension mode field; the
            // two mutable reference members are then replaced with fresh copies below.
            var clone = (UnitInArray)MemberwiseClone();
            if (this.Config != null)
            {
                clone.Config = (Config)this.Config.Clone();
            }
            if (this.SuspensionPoints != null)
            {
                clone.SuspensionPoints = new List<SuspensionPoints>();
                foreach (var suspensionPoint in this.SuspensionPoints)
                {
                    // Clone is virtual, so a FrontPointLabel or RearPointLabel comes back as its
                    // own type with its label value.
                    clone.SuspensionPoints.Add((SuspensionPoints)suspensionPoint.Clone());
                }
            }

            return clone;
        }
    }
    public class Config : ICloneable
    {
        [JsonProperty("num_ext_bar")]
        public int ExtBarCount { get; set; }
        private string extensionbarPosition;
        private int? extensionbarOrientation;
        [JsonProperty("ext_bar_orientation", NullValueHandling = NullValueHandling.Ignore)]
        public int? ExtBarOrientation
        {
            get
            {
                return extensionbarOrientation;
            }
            set
            {
                // The value is kept only if ExtBarCount is nonzero when the setter runs. With
                // ExtBarCount 2, setting 3 stores 3; with ExtBarCount 0, it stores null. Setting
                // ExtBarCount to 0 afterwards does not clear a stored value.
                if (this.ExtBarCount == 0)
                {
                    this.extensionbarOrientation = null;
                }
                else
                {
                    this.extensionbarOrientation = value;
                }
            }
        }
        [JsonProperty("ext_bar_position", NullValueHandling = NullValueHandling.Ignore)]
        public string ExtBarPosition
        {
            get
            {
                return extensionbarPosition;
            }
            set
            {
                // Follows the same rule as ExtBarOrientation: a position string survives only if
                // ExtBarCount is already nonzero.
                if (this.ExtBarCount == 0)
                {
                    this.extensionbarPosition = null;
                }
                else
                {
                    this.extensionbarPosition = value;
                }
            }
        }
        [JsonProperty("orientation", NullValueHandling = NullValueHandling.Ignore)]
        public int? FrameOrientation { get; set; }
        [JsonProperty("frame_orientation_displayValue", NullValueHandling = NullValueHandling.Ignore)]
        public string FrameOrientationDisplayValue { get; set; }
        public object Clone()
        {
            // Object initializers run in order and ExtBarCount comes first, so the two dependent
            // setters see the copied count and keep the copied values.
            return new Config
            {
                ExtBarCount = this.ExtBarCount,
                ExtBarOrientation = this.ExtBarOrientation,
                ExtBarPosition = this.ExtBarPosition,
                FrameOrientation = this.FrameOrientation,
                FrameOrientationDisplayValue = this.FrameOrientationDisplayValue
            };
        }
    }
    public class SuspensionPoints : ICloneable
    {
        /// <summary>
        /// The base type holds no data, so a new empty instance is its whole copy; subclasses
        /// override this to keep their type and label.
        /// </summary>
        public virtual object Clone()
        {
            return new SuspensionPoints();
        }
    }

    public class FrontPointLabel : SuspensionPoints
    {
        [JsonProperty("front", NullValueHandling = NullValueHandling.Ignore)]
        public int? Front { get; set; }
        public override object Clone()
        {
            return new FrontPointLabel
            {
                Front = this.Front,
            };
        }
    }

    public class RearPointLabel : SuspensionPoints
    {
        [JsonProperty("rear", NullValueHandling = NullValueHandling.Ignore)]
        public int? Rear { get; set; }
        public override object Clone()
        {
            return new RearPointLabel
            {
                Rear = this.Rear
            };
        }
    }
}
