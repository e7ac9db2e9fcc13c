/*
 * Declares export operations: two queries that return the supported acoustic and geometry formats,
 * and three requests that each take a serialized body and return nothing.
 */
using System.Collections.Generic;
using PredictionDTO.AcousticsDTO;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the operations for handling export functionalities
    /// </summary>
    public interface IExportHandler
    {
        List<AcousticExportOptionsDTO> GetAcousticsSupportedExportFormats();
        void DxfExport(string body);
        void EaseExport(string body);
        Dictionary<int, string> GetGeometrySupportedExportFormats();
        void ExportToGcf(string body);
    }
}
