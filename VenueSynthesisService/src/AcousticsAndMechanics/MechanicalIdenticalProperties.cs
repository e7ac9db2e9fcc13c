/*
 * Bundles the unit relatives and array type that arrays sharing one mechanical id reuse.
 */
using System.Collections.Generic;
using PredictionDTO.Ucf;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public class MechanicalIdenticalProperties
    {
        public IList<UnitsRelativeInput> UnitsRelatives { get; set; }
        public CommonSgfEnums.ArrayType ArrayType { get; set; }
    }
}
