using PredictionDTO.QRCode;
using System.Collections.Generic;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling QR code operations
    /// </summary>
    public interface IQRCodeHandler
    {
        /// <summary>
        /// Retrieves the QR code for a list of arrays. Sends request like PM
        /// </summary>
        /// <param name="arrays">List of array IDs to retrieve the QR code for.</param>
        /// <returns>A QRCodeModelCollection containing the QR codes for the specified arrays.</returns>
        QRCodeModelCollection GetQRCodeRequest(List<string> arrays);
    }
}
