/*
 * Declares import of venues, images and DXF/DWG files, with separate drag-and-drop methods for
 * saving dropped data to a temporary file and for loading it, plus cancellation of an import.
 */
using System.IO;
using System.Threading.Tasks;

namespace Interfaces
{
    /// <summary>
    /// Defines the contract for importing venues, files and images.
    /// </summary>

    public interface IImportHandler
    {
        void LoadVenueRequest(string content);
        void LoadVenueOnDragAndDrop(string fileContent, string fileName, string importFrom);
        /// <summary>
        /// The only asynchronous member; the image arrives as an ImageResponseDTO task.
        /// </summary>
        Task<PredictionDTO.FEResponse.ImageResponseDTO> LoadImage(string filePath);
        void GetUnitFromFile(string content, string eventType = "");
        void SaveTempFileOnDragAndDrop(Stream stream, string fileName);
        void SaveDxfTempFileOnDragAndDrop(StreamReader reader, string fileName);
        string GetFileNameForImportDxfDwg();
        void LoadDxfDwgOnDragAndDrop(string fileName, string importFrom, int unit, int planesGroupBy, int linesGroupBy, bool importLines);
        void CancelImport();
    }
}
