/*
 * Status codes where 0 means success and -1 means failure; IsSuccess tests only for 0.
 */
namespace Utilities
{
    public static class StatusCheck
    {
        public enum Status
        {
            Success = 0,
            Failure = -1
        }
        public static bool IsSuccess(this Status status)
        {
            return status == Status.Success;
        }
    }
}
