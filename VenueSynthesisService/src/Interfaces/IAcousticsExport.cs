using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IAcousticsExport
    /// </summary>
    public interface IAcousticsExport
    {
        /// <summary>
        /// GetAcousticsSupportedExportFormats
        /// </summary>
        /// <returns></returns>
        List<AcousticExportOptionsDTO> GetAcousticsSupportedExportFormats();

    }
}
