/*
 * Serves QR code requests by passing the string list to the injected QR code service, with false
 * as its second argument, and returning the service's collection unchanged.
 */
using VenueSynthesisService.Interfaces;
using Infrastructure.Interfaces;
using PredictionDTO.QRCode;

namespace PredictionAPIHandler.Handlers;

public class QRCodeHandler : IQRCodeHandler
{
    private readonly IQRCodeService _qrCodeService;
    public QRCodeHandler(IQRCodeService qrCodeService)
    {
        _qrCodeService = qrCodeService;
    }

    public QRCodeModelCollection GetQRCodeRequest(List<string> arrays)
    {
        return _qrCodeService.GetQRCode(arrays, false);
    }
}
