/*
 * Builds one QR code string per array: for each id it gets a data provider from the mechanical id,
 * array id and panel information, picks a builder by the array's configuration, and collects the
 * result under the array id. Arrays with no data still get an entry, with an empty code.
 */
using PredictionDTO.FEResponse;
using PredictionDTO.QRCode;
using PredictionQRCode.ConcreteImlementation;
using PredictionQRCode.Interfaces;
using PredictionSystems;
using System.Collections.Generic;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
	public class QRCodeService : IQRCodeService
	{
		private readonly IQRCodeServiceProvider<string> _qrCodeServiceProvider;
		private readonly IMechanicsService _mechanicsService;
		private readonly IArraySystemsService _arraySystemsService;

		public QRCodeService(IQRCodeServiceProvider<string> qrCodeServiceProvider, 
							IMechanicsService mechanicsService,
							IArraySystemsService arraySystemsService)
		{
			_qrCodeServiceProvider = qrCodeServiceProvider;
			_mechanicsService = mechanicsService;
			_arraySystemsService = arraySystemsService;
		}

		public QRCodeModelCollection GetQRCode(List<string> arrays, bool isSaveProject)
		{
			var qrCodeCollection = new QRCodeModelCollection();
			// A null list means all single arrays of the visible groups; an empty list yields an
			// empty collection, and a null result from that lookup is handled the same way.
			if (arrays == null)
			{
				arrays = _arraySystemsService.GetSingleArrayIdsFromVisibleGroups();
			}

			foreach (var arrayId in arrays ?? new List<string>())
			{
				var qrcode = string.Empty;
				// The provider is disposed after each array whether or not a code was built.
				using (var qrcodeData = _qrCodeServiceProvider.GetDataProvider(_mechanicsService.GetUniqueMechanicalId(arrayId), arrayId, _mechanicsService.GetArrayPanelInformation(arrayId), isSaveProject))
				{
					if (qrcodeData != null)
					{
						var qrCodeBuilder = GetQRCodeBuilder(arrayId);
						qrcode = qrCodeBuilder.Build(qrcodeData);
					}
				}
				qrCodeCollection.Add(new QRCodeModel() { ID = arrayId, QRCode = qrcode });
			}

			return qrCodeCollection;
		}

		private IQRCodeBuilder GetQRCodeBuilder(string arrayId)
		{
			var configuration = _mechanicsService.GetConfigurationEnum(arrayId);
			IQRCodeBuilder qrCodeBuilder;
			// Picks the builder from the array configuration: DOM uses the MELDAVEL builder, point
			// source has its own, and every other configuration uses the suspended/GS builder.
			switch (configuration)
			{
				case Configuration.DistributedSubwooferArray:
					qrCodeBuilder = new MeldavelQRCodeBuilder();
					break;
				case Configuration.PointSource:
					qrCodeBuilder = new PointSourceQRCodeBuilder();
					break;
				default: qrCodeBuilder = new SuspendedAndGSQRCodeBuilder(); break;
			}

			return qrCodeBuilder;
		}
	}
}
