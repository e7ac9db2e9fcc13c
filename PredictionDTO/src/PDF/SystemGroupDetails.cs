/*
 * Holds one system group's id and its accessory, array side, array front and MELDAVEL view image
 * strings.
 */
namespace PredictionDTO.PDF;

public class SystemGroupDetails
{
    public string SystemGroupId { get; set; }
    public string AccessoryViewImage { get; set; }
    public string  ArraySideViewImage { get; set; }
    public string ArrayFrontViewImage { get; set; }
    public string MELDAVELViewImage { get; set; }
}
