/*
 * Pairs a system group array id with a list of cabinet ids that starts empty rather than null.
 */
using System.Collections.Generic;

namespace PredictionDTO.ArrayTemplate
{
    public class AddRemoveCircuitGroupRequest
    {
        public string SystemGroupArrayId { get; set; }
        public List<string> CabinetIds { get; set; } = new List<string>();
    }
}
