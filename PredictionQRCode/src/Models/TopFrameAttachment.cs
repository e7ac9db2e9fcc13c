/*
 * Immutable pair of front and rear attachment point strings, both assigned once in the
 * constructor.
 */
namespace PredictionQRCode.Models
{
    public class TopFrameAttachment
    {
        public string FrontAttachPoint { get; private set; }

        public string RearAttachPoint { get; private set; }

        public TopFrameAttachment(string frontAttachPoint, string rearAttachPoint)
        {
            FrontAttachPoint = frontAttachPoint;
            RearAttachPoint = rearAttachPoint;
        }
    }
}
