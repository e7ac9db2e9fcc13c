using static Utilities.AceConstants;

namespace Utilities
{
    public static class AceConstantsHelper
    {
        /// <summary>
        /// Maps a direct SPL trigger to its operation name.
        /// </summary>
        public static string GetOperationTypeForSpl(DirectSPLTrigger directSPLTrigger)
        {
            string operationType = string.Empty;
            switch (directSPLTrigger)
            {
                case DirectSPLTrigger.DelaySpread:
                    operationType = Operation.DelaySpread;
                    break;
                case DirectSPLTrigger.MeldavelMapping:
                    operationType = Operation.Meldavel2dMapping;
                    break;
                case DirectSPLTrigger.DirectSpl:
                // Any unlisted trigger falls back to the direct SPL operation.
                default:
                    operationType = Operation.DirectSPL;
                    break;
            }
            return operationType;
        }
    }
}
