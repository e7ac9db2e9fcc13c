namespace PredictionQRCode.Models
{
    /// <summary>
    /// Suspension modes as the QR code knows them, numbered as the array's stored mode
    /// (CommonSgfEnums.ModeType); Bumper is the compression mode, the only one written out.
    /// </summary>
    public enum SuspensionMode
    {
        Bumper = 2,
    }
}
