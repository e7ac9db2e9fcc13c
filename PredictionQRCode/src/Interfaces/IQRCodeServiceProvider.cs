/*
 * Declares a factory that returns the QR data provider for a mechanical ID, input data and panel
 * information.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;

namespace PredictionQRCode.Interfaces
{
    public interface IQRCodeServiceProvider<T>
    {
        IQRCodeDataProvider GetDataProvider(string uniqueMechanicalId, T data, ArrayPanelInfo panelInfo, bool isSaveProject = false);
    }
}
