using PredictionDTO.ArrayTemplate;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IAcoustic2dRaysService
    /// </summary>
    public interface IAcoustic2DRaysService
    {
        /// <summary>
        /// Update angle
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="unitId"></param>
        /// <param name="value"></param>
        /// <param name="linkedSystemGroupArrayIds"></param>
        /// <returns></returns>
        ArrayDataInfo UpdateAngle(string systemGroupArrayId, string unitId, double value, out List<string> linkedSystemGroupArrayIds);
    }
}
