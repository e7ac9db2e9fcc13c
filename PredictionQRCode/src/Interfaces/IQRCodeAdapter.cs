namespace PredictionQRCode.Interfaces
{
    /// <summary>
    /// Converts local string keys into the integer enum values expected by the front-end JSON
    /// schema.
    /// </summary>
    public interface IQRCodeAdapter
    {
        /// <summary>
        /// Maps the local enumerated value of array key to the enumerated value based on the front end json schema
        /// </summary>
        /// <param name="array">The key of the selected array</param>
        /// <returns>Integer value of the selected array</returns>
        int ConvertArrayType(string array);

        /// <summary>
        /// Maps local enumerated value of box key to the enumerated value based on the front end json schema
        /// </summary>
        /// <param name="boxes">The box key of the selected loudspeaker</param>
        /// <returns>Box ID of the selected loudspeaker</returns>
        List<int> ConvertBoxTypes(List<string> boxes);

        /// <summary>
        /// Maps local enumerated value of frame key to the enumerated value based on the front end json schema
        /// </summary>
        /// <param name="frame">The frame key of the selected array</param>
        /// <returns>Frame id of the selected array</returns>
        int ConvertTopFrame(string frame);

        /// <summary>
        /// Method to get the enum value of ProductType before QR code creation
        /// </summary>
        /// <param name="productId">productId contains a string value to get the enum's product type in integer</param>
        /// <returns>ProductType as integer</returns>
        int ConvertToSpeakerType(string productId);

        /// <summary>
        /// Method to get Array type as integer before generating QR Code
        /// </summary>
        /// <param name="arrayId">arrayId contains a string value to get the enum's array id in integer</param>
        /// <returns>Array ID in integer format</returns>
        int ConvertToSystemType(string arrayId);

        /// <summary>
        /// Converts the string into the enumerated value of the accessory name
        /// </summary>
        /// <param name="accessoryName">String of Accessory name</param>
        /// <returns>Integer value of TopHardwareType</returns>
        int ConvertToHardwareType(string accessoryName);

        /// <summary>
        /// Method to get Frame Orientation as integer before generating QR Code
        /// </summary>
        /// <param name="orientation">String containing frame orientation</param>
        /// <returns>Frame Orientation in integer designating Landscape or Portrait</returns>
        int ConvertToFrameOrientation(string orientation);

        /// <summary>
        /// Method to get Series type as integer before generating QR Code
        /// </summary>
        /// <param name="series">String containing Series Type</param>
        /// <returns>Series Type integer</returns>
        int ConvertToSeriesType(string series);
    }
}
