/*
 * Bundles all inputs in one object: acoustic and mechanical unit inputs, per-unit configs, frame
 * options and the array's mechanical ids.
 */
using System.Collections.Generic;

namespace PredictionDTO.Mechanics;
public class MeInputModel
{
    public List<AcousticUnitsInputToME> AcousticUnitsInputs { get; set; }
    public List<MechanicalUnitsInputToME> MechanicalUnitsInputs { get; set; }

    public List<MechanicalUnitConfig> MechanicalUnitConfigs { get; set; }
    public ArrayFrameOptionsDTO FrameOptions { get; set; }

    public ArrayInputsMechanical ArrayInputsMechanical { get; set; }
}
