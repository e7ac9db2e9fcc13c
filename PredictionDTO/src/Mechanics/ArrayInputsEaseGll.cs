/*
 * Pairs an ArrayInputsForEaseGll with an ArrayInfo of names, delay and gain for each array, and
 * collects those pairs under a project name.
 */
using System.Collections.Generic;

namespace PredictionDTO.Mechanics;

public class ArrayInfo
{
    public string LoudSpeakerSystemId { get; set; }
    public string Configuration { get; set; }
    public string GroupName { get; set; }
    public string ArrayName { get; set; }
    public double Delay { get; set; }
    public double Gain { get; set; }

}

public class ArrayInputsEaseGll
{
    public ArrayInputsForEaseGll ArrayInputs { get; set; }
    public ArrayInfo ArrayInfo { get; set; }
}

public class ArraysInputsEaseGll
{
    public string ProjectName { get; set; }
    /// <summary>
    /// Starts as an empty list, so entries can be added without creating it first.
    /// </summary>
    public List<ArrayInputsEaseGll> ArraysInputs { get; set; } = new();
}
