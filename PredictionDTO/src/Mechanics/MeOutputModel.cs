/*
 * Bundles the results: array statistics held in OtherDetails, relative acoustic and mechanical
 * unit data, and frame unit outputs.
 */
using System.Collections.Generic;

namespace PredictionDTO.Mechanics;

public class MeOutputModel
{
    public OtherDetails ArrayStatistics { get; set; }
    public List<AcousticsDTO.UnitsRelativeAcoustics> UnitsRelative { get; set; }
    public List<AcousticsDTO.UnitsRelativeMechanical> UnitsRelativeMechanical { get; set; }
    public List<MechanicalUnitOutput> FrameUnitsOutput { get; set; }
}
