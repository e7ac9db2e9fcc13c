using Infrastructure;
using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IAcoustic2DService
    /// </summary>
    public interface IAcoustic2DService
    {
        /// <summary>
        /// Stores Acoustic2DAceResponse object based on ArrayId
        /// </summary>
        /// <value></value>
        Dictionary<string, PredictionDTO.AcousticsDTO.Acoustic2DAceResponse> ArrayIdPlanes2dCollection { get; set; }
        /// <summary>
        /// Converts Acoustic2DAceResponse to Acoustic2DPlanesToFE
        /// </summary>
        /// <param name="acoustic2DAceResponse"></param>
        /// <param name="acoustic2DRequest"></param>
        /// <returns></returns>
        Acoustic2DPlanesToFE GetAcoustic2DFEResponse(Acoustic2DAceResponse acoustic2DAceResponse, Acoustic2DRequest acoustic2DRequest);
        /// <summary>
        /// Update Variable Data with 2DFEResponse
        /// </summary>
        /// <param name="acoustic2DPlanesToFE"></param>
        /// <param name="acoustic2DRequest"></param>
        void UpdateVariableDataWith2DFEResponse(Acoustic2DPlanesToFE acoustic2DPlanesToFE, Acoustic2DRequest acoustic2DRequest);
    }
}
