/*
 * UnitsRelativeInput describes one unit inside an array: its type, position relative to the array,
 * optional acoustical center, three angles, circuit group, delay, gain, preset, amplification and
 * CG modes, flags and off-axis values, and it supports cloning and value equality.
 * UnitsRelativeInputExport is its export form, with camel-case keys, aim, top and left vectors,
 * and a structured Preset. Preset splits a preset into crossover, type and dependency strings.
 */
using Newtonsoft.Json;
using System;

namespace PredictionDTO.Ucf
{
    public class UnitsRelativeInput : IEquatable<UnitsRelativeInput>, ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        public string Type { get; set; }
        public double PosX { get; set; }
        public double PosY { get; set; }
        public double PosZ { get; set; }
        public float? AcousticalCenterX { get; set; }
        public float? AcousticalCenterY { get; set; }
        public float? AcousticalCenterZ { get; set; }
        public double HAngle { get; set; }
        public double VAngle { get; set; }
        public double RollAngle { get; set; }
        public string ABC { get; set; }
        public int Cgroup { get; set; }
        public double Delay { get; set; }
        public double Gain { get; set; }
        public string Preset { get; set; }

        [Newtonsoft.Json.JsonProperty("amplificationMode")]
        public CommonSgfEnums.AmplificationMode AmplificationMode { get; set; }
        public CommonSgfEnums.CGMode CGMode { get; set; }

        [Newtonsoft.Json.JsonProperty("isSubwoofer")]
        public bool IsSubwoofer { get; set; }

        public string PositionItBelongsTo { get; set; }

        [Newtonsoft.Json.JsonProperty("isRear")]
        public bool IsRear { get; set; }

        public double OffAxis { get; set; }
        public double OffAxisV { get; set; }

        public bool IsMute { get; set; }

        /// <summary>
        /// MemberwiseClone already copies every field, including the nullable floats and the enum
        /// modes; the reference fields are immutable strings, so the assignments below leave the
        /// copy equal to the source.
        /// </summary>
        public object Clone()
        {
            var clone = (UnitsRelativeInput)MemberwiseClone();
            clone.Id = Id;
            clone.Type = Type;
            clone.ABC = ABC;
            clone.Preset = this.Preset;
            clone.PositionItBelongsTo = PositionItBelongsTo;
            return clone;
        }

        /// <summary>
        /// Equality covers only Type, the three positions, the three angles, ABC, Cgroup, Delay,
        /// Gain and Preset. Id, acoustical center, modes, flags, PositionItBelongsTo, off-axis
        /// values and IsMute are ignored, so two units with different ids but the same placement
        /// and settings compare equal.
        /// </summary>
        public bool Equals(UnitsRelativeInput other)
        {
            if (this.Type.Equals(other.Type))
            {
                // Doubles are compared exactly through double.Equals: 1.0 and 1.0000001 differ,
                // while NaN equals NaN.
                if (this.PosX.Equals(other.PosX))
                {
                    if (this.PosY.Equals(other.PosY))
                    {
                        if (this.PosZ.Equals(other.PosZ))
                        {
                            if (this.HAngle.Equals(other.HAngle))
                            {
                                if (this.VAngle.Equals(other.VAngle))
                                {
                                    // The two-argument string.Equals treats two null ABC values as
                                    // equal instead of throwing.
                                    if (this.RollAngle.Equals(other.RollAngle) && string.Equals(this.ABC, other.ABC))
                                    {
                                        if (this.Cgroup.Equals(other.Cgroup))
                                        {
                                            if (this.Delay.Equals(other.Delay))
                                            {
                                                if (this.Gain.Equals(other.Gain))
                                                {
                                                    return string.Equals(this.Preset, other.Preset);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A mismatch at any step of the chain falls through to false.
            return false;
        }
    }

    /// <summary>
    /// Export units add className, string-valued modes, and bottom speaker, acoustical center, aim,
    /// top and left coordinates, none of which are nullable.
    /// </summary>
    public class UnitsRelativeInputExport
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("className")]
        public string ClassName { get; set; }

        [JsonProperty("cgroup")]
        public int Cgroup { get; set; }

        [JsonProperty("delay")]
        public double Delay { get; set; }

        [JsonProperty("gain")]
        public double Gain { get; set; }

        /// <summary>
        /// Preset starts as an empty Preset object whose three strings are null until set.
        /// </summary>
        [JsonProperty("preset")]
        public Preset Preset { get; set; } = new Preset();

        [JsonProperty("isRear")]
        public bool IsRear { get; set; }

        [JsonProperty("amplificationMode")]
        public string AmplificationMode { get; set; }

        [JsonProperty("cgMode")]
        public string CGMode { get; set; }

        [JsonProperty("bottomSpkPosX")]
        public double BottomSpkPosX { get; set; }

        [JsonProperty("bottomSpkPosY")]
        public double BottomSpkPosY { get; set; }

        [JsonProperty("bottomSpkPosZ")]
        public double BottomSpkPosZ { get; set; }

        [JsonProperty("acousticalCenterX")]
        public double AcousticalCenterX { get; set; }

        [JsonProperty("acousticalCenterY")]
        public double AcousticalCenterY { get; set; }

        [JsonProperty("acousticalCenterZ")]
        public double AcousticalCenterZ { get; set; }

        [JsonProperty("aimX")]
        public double AimX { get; set; }

        [JsonProperty("aimY")]
        public double AimY { get; set; }

        [JsonProperty("aimZ")]
        public double AimZ { get; set; }

        [JsonProperty("topX")]
        public double TopX { get; set; }

        [JsonProperty("topY")]
        public double TopY { get; set; }

        [JsonProperty("topZ")]
        public double TopZ { get; set; }

        [JsonProperty("leftX")]
        public double LeftX { get; set; }

        [JsonProperty("leftY")]
        public double LeftY { get; set; }

        [JsonProperty("leftZ")]
        public double LeftZ { get; set; }

        [JsonProperty("hAngle")]
        public double HAngle { get; set; }

        [JsonProperty("vAngle")]
        public double VAngle { get; set; }

        /// <summary>
        /// The roll angle appears as "rAngle", matching SGFData.
        /// </summary>
        [JsonProperty("rAngle")]
        public double RAngle { get; set; }

        
    }

    public class Preset
    {
        [JsonProperty("crossover")]
        public string CrossOver { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("dependency")]
        public string Dependency { get; set; }
    }

}
