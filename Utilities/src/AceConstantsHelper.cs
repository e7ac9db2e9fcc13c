/*
 * Maps a DirectSPLTrigger value to the matching ACEConstants operation string.
 */
namespace Utilities
{
    public static class AceConstantsHelper
    {
        public static string GetOperationTypeForSpl(DirectSPLTrigger directSPLTrigger)
        {
            string operationType = string.Empty;
            switch (directSPLTrigger)
            {
                case DirectSPLTrigger.DelaySpread:
                    operationType = ACEConstants.OPERATION_DELAYSPREAD;
                    break;
                case DirectSPLTrigger.MeldavelMapping:
                    operationType = ACEConstants.OPERATION_MELDAVEL2DMAPPING;
                    break;
                // DirectSpl and every value not listed above fall through to OPERATION_DIRECTSPL,
                // so the empty initial value is never returned.
                case DirectSPLTrigger.DirectSpl:
                default:
                    operationType = ACEConstants.OPERATION_DIRECTSPL;
                    break;
            }
            return operationType;
        }
    }
}
