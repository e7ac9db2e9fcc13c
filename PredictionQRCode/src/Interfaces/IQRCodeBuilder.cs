namespace PredictionQRCode.Interfaces
{
    /// <summary>
    /// Turns one provider's data into a single QR payload string.
    /// </summary>
    public interface IQRCodeBuilder
    {
        /// <summary>
        /// Create QR Code from given data
        /// </summary>
        /// <param name="dataProvider">Helper functions to aid in QR Code generation</param>
        /// <returns>String representing QR Code for given data</returns>
        string Build(IQRCodeDataProvider dataProvider);
    }
}
