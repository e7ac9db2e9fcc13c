/*
 * Holds extension bar and frame orientation settings for one mechanical unit. Clone's
 * MemberwiseClone is a full copy here, because every property is a string or value type.
 */
namespace PredictionDTO.Mechanics;

public class MechanicalUnitConfig
{
    public string MechanicalUnitId { get; set; }
    public int? ExtBarOrientation { get; set; }
    public string ExtBarPosition { get; set; }
    public int ExtBarCount { get; set; }
    public int? FrameOrientation { get; set; }
    public string UniqueMechanicalId { get; set; }
    public string FrameOrientationDisplayValue { get; set; }
    public MechanicalUnitConfig Clone()
    {
        return this.MemberwiseClone() as MechanicalUnitConfig;
    }

}
