/*
 * QR code entries with an id and code text, a list type holding them, and speaker and accessory
 * detail records.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.QRCode;

public class QRCodeModel
{
    [JsonProperty("id")]
    public string ID { get; set; }
    [JsonProperty("qrcode")]
    public string QRCode { get; set; }
}

/// <summary>
/// Derives from List, so it serializes as a bare JSON array of id and qrcode objects.
/// </summary>
[JsonArray("QRCodes")]
public class QRCodeModelCollection : List<QRCodeModel>
{
}

public class QRCodeSpeakerDTO
{
    public int Index { get; set; }
    public int Number { get; set; }
    public string? Type { get; set; }
    /// <summary>
    /// Angle is text here but a double in QRCodeAccessoryDTO.
    /// </summary>
    public string? Angle { get; set; }
    public int CircuitColorIndex { get; set; }
    public int Orientation { get; set; }
}

public class QRCodeAccessoryDTO
{
    public int Index { get; set; }
    public string? Type { get; set; }
    public string? Name { get; set; }
    public double Angle { get; set; }
}
