/*
 * Holds the inputs for one array (ids, modes, cable weight, sub orientation and its ordered units)
 * for JSON exchange. It makes copies whose unit list is independent: Clone builds a new list by
 * cloning each UnitInArray, so editing a copied unit leaves the source untouched.
 */
using CommonSgfEnums;
using Newtonsoft.Json;
using PredictionSystems;
using System;
using System.Collections.Generic;
using ArrayTemplate = PredictionDTO.ArrayTemplate;

namespace PredictionDTO.Mechanics;
public class ArrayInputs : System.ICloneable
{
    public uint ArrayId { get; set; }
    public int ArrayType { get; set; }
    public int ModeType { get; set; }
    public SubWooferOrientation SubWooferOrientation { get; set; }
    public int HasPullBack { get; set; }
    public float CableWeight { get; set; }

    public int IndexOfFirstNonSubWoofer { get; set; }

    /// <summary>
    /// Ignore leaves the HAngle key out of serialized output while it is null, rather than writing
    /// null.
    /// </summary>
    [JsonProperty("HAngle", NullValueHandling = NullValueHandling.Ignore)]
    public double? HAngle { get; set; }

    [JsonProperty("unitsInArray")]
    public List<UnitInArray> UnitsInArray { get; set; }

    public bool IsAddArray { get; set; }

    public bool SwitchedToSingle { get; set; } = false;

    public bool AnglesUpdated { get; set; } = false;

    /// <summary>
    /// IsAddArray, SwitchedToSingle and AnglesUpdated are not assigned here, so a copy starts with
    /// false for each whatever the source holds. A null UnitsInArray stays null, but a null entry
    /// inside the list would throw when its Clone is called.
    /// </summary>
    public object Clone()
    {
        return new ArrayInputs
        {
            ArrayId = ArrayId,
            ArrayType = ArrayType,
            ModeType = ModeType,
            SubWooferOrientation = this.SubWooferOrientation,
            HasPullBack = HasPullBack,
            CableWeight = CableWeight,
            IndexOfFirstNonSubWoofer = IndexOfFirstNonSubWoofer,
            HAngle = HAngle,
            UnitsInArray = UnitsInArray != null ? UnitsInArray.ConvertAll(unit => (UnitInArray)unit.Clone()) : null
        };
    }

}
