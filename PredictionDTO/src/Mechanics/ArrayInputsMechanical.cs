/*
 * Holds an array's mechanical ids, array type and pullback value. Clone copies all four properties
 * into a new instance, so neither instance shares anything that can be changed through the other.
 */
namespace PredictionDTO.Mechanics;
public class ArrayInputsMechanical : System.ICloneable
{
    public string UniqueMechanicalId { get; set; }
    public int ArrayType { get; set; }
    public int HasPullBack { get; set; }
    public int MechanicalArrayId { get; set; }

    public object Clone()
    {
        return new ArrayInputsMechanical
        {
            ArrayType = this.ArrayType,
            HasPullBack = this.HasPullBack,
            MechanicalArrayId = this.MechanicalArrayId,
            UniqueMechanicalId = this.UniqueMechanicalId
        };
    }
}
