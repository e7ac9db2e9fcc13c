using System.Collections.Generic;
using PredictionSystems;
using Utilities;

namespace PredictionDTO.AcousticsDTO;

/// <summary>
/// Groups integer values and mechanical unit ids under one circuit group id, name, unit type,
/// colour and product.
/// </summary>
public class CircuitGrouping
{
    public int CircuitGroupId { get; set; }

    public string CircuitGroupName { get; set; }

    public AcousticUnitType UnitType { get; set; }

    /// <summary>
    /// Values starts as an empty list, while MechanicalUnitIds stays null until set.
    /// </summary>
    public List<int> Values { get; set; } = new();

    public List<string> MechanicalUnitIds { get; set; }

    public string Color { get; set; }

    /// <summary>
    /// Get or set the circuit group Product ID
    /// </summary>
    public string ProductId { get; set; }
}
