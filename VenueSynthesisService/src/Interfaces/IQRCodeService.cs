using PredictionDTO.QRCode;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for QRCodeService class
    /// </summary>
    public interface IQRCodeService
    {
        /// <summary>
        ///  To get qr code file content and name
        /// </summary>
        /// <param name="arrays">list of arrays</param>
        /// <param name="isSaveProject">Is called for save project or not</param>
        /// <returns>QRCodeModelCollection </returns>
        public QRCodeModelCollection GetQRCode(List<string> arrays, bool isSaveProject);

    }
}
