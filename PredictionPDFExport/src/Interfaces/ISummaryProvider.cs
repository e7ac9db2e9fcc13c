/*
 * Supplies project name, description and date text, plus the full system group list.
 */
using PredictionDTO.ArrayTemplate;

namespace PredictionPDFExport.Interfaces
{
    internal interface ISummaryProvider
    {
        string GetProjectName();
        string GetDescription();
        string GetDate();
        List<SystemGroupDTO> GetAllSystemGroups();
    }
}
