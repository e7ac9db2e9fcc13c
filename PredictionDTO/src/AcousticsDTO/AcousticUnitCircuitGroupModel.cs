/*
 * Records the circuit id, name, position, colour and product tied to one acoustic unit, and can
 * copy itself.
 */
using System;

namespace PredictionDTO.AcousticsDTO
{
    /// <summary>
    /// CircuitGroupModel in C# related to AcousticUnitCircuitGroup in prediction(Backend) side
    /// </summary>
    public class AcousticUnitCircuitGroupModel : ICloneable
    {
        public string AcousticUnitId { get; set; }
        public string UniqueMechanicalId { get; set; }
        public int CircuitId { get; set; }
        public string CircuitName { get; set; }
        public string Color { get; set; }
        public int Position { get; set; }
        public string ProductId { get; set; }

        public object Clone()
        {
            // MemberwiseClone gives a shallow copy. Every field is a string or an int, so the copy
            // shares no mutable state with the original. Callers must cast the object result back.
            var cloned = (AcousticUnitCircuitGroupModel)this.MemberwiseClone();
            return cloned;
        }

    }
}
