/*
 * Exposes rigging-manual PDF export and front-view data over IPdfService. Saving returns a status
 * string. A save that reports an error also sends a failure notification to the front end through
 * _solrozoManager. The two data getters pass their arguments straight to the service and return
 * its result.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.PDF;
using System;
using System.Collections.Generic;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;
using PredictionPDFExport.Models;

namespace PredictionAPIHandler.Handlers
{
    public class PdfHandler : IPdfHandler
    {
        private readonly IPdfService _pdfService;
        private readonly ISolrozoManager _solrozoManager;
        private const string ExportPdfFailed = "Export Rigging Manual failed. ";

        public PdfHandler(IPdfService pdfService, ISolrozoManager solrozoManager)
        {
            _pdfService = pdfService;
            _solrozoManager = solrozoManager;
        }

        /// <summary>
        /// Returns SUCCESS only when SavePdf returns without HasError. An error result sends a
        /// notification and returns FAILURE, and an exception is logged and leaves the initial
        /// FAILURE.
        /// </summary>
        public string SavePdfRequest(PdfRequestModel pdfRequest)
        {
            string status = "FAILURE";
            try
            {
                PdfStatus pdfStatus = _pdfService.SavePdf(pdfRequest);
                status = pdfStatus.HasError ? SendErrorSignalRToFE(pdfStatus) : "SUCCESS";
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return status;
        }


        public FrontViewCGDTO GetRiggingManualDataFromME(string systemGroupArrayId)
        {
            return _pdfService.GetRiggingManualDataFromME(systemGroupArrayId);
        }

        public Dictionary<string, FrontViewCGDTO> GetMultipleFrontViewData(List<string> systemGroupArrayIds)
        {
            return _pdfService.GetMultipleFrontViewData(systemGroupArrayIds);
        }
        
        /// <summary>
        /// The front end always gets the fixed ExportPdfFailed text; the detail in status.Error is
        /// written only to the log.
        /// </summary>
        private string SendErrorSignalRToFE(PdfStatus status)
        {
            string message = ExportPdfFailed;
            
            FEResponseDTO feResponseDTO = new FEResponseDTO("prediction.geometry.notificationmsg", "FAILURE", message, null);
            _solrozoManager.SendMessageAsync(feResponseDTO);
            PredictionLogger.Error(status.Error,"Export Rigging Manual failed. Exception in " + MethodBase.GetCurrentMethod()?.Name);
            
            return "FAILURE";
        }
    }
}
