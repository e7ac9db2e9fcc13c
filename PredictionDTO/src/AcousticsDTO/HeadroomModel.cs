/*
 * Holds headroom values keyed by string for one unit, with a subwoofer flag.
 */
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO;

public class HeadroomModel
{
    public string UnitAceId { get; set; }
    public Dictionary<string, double> HeadroomValues { get; set; }
    public bool IsSubwoofer { get; set; }
}
