/*
 * Pairs an array's ids with its frame-view and side-view image strings.
 */
namespace PredictionDTO.PDF;

public class ArrayDetails
{
    public string UniqueMechanicalId { get; set; }
    public string ArrayId { get; set; }
    public string ArrayFrameViewImage { get; set; }
    public string ArraySideViewImage { get; set; }
}
