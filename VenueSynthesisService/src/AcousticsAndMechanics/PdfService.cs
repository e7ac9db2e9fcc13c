/*
 * Exposes PDF export and front-view rigging data by passing requests to the PDF generator and the
 * mechanics service. SavePdf hands the generator the mechanics service's GetArrayPanelInformation
 * method itself, so panel information is fetched through that callback rather than passed in.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.PDF;
using System.Collections.Generic;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using VenueSynthesisService.Interfaces;
using Utilities;

namespace VenueSynthesisService.AcousticsAndMechanics
{
	public class PdfService : IPdfService
	{
		private readonly IGeneratePdf _generatePdf;
		private readonly IMechanicsService _mechanicsService;
		public PdfService(IGeneratePdf generatePdf,IMechanicsService mechanicsService)
		{ 
			_generatePdf = generatePdf;
			_mechanicsService = mechanicsService;
		}

		public PdfStatus SavePdf(PdfRequestModel pdfRequest)
		{
			return _generatePdf.Generate(pdfRequest,_mechanicsService.GetArrayPanelInformation);
		}

		public FrontViewCGDTO GetRiggingManualDataFromME(string systemGroupArrayId)
		{
			return _mechanicsService.GetRiggingManualDataFromME(systemGroupArrayId);
		}

		public Dictionary<string, FrontViewCGDTO> GetMultipleFrontViewData(List<string> systemGroupArrayIds)
		{
			return _mechanicsService.GetMultipleFrontViewData(systemGroupArrayIds);
		}
	}
}
