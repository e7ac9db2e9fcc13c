/*
 * Event arguments carrying one untyped request object in the settable ReqData property.
 */
using System;

namespace Utilities
{
    public class RequestEventArgs : EventArgs
    {
        public RequestEventArgs(Object reqDataPrepBox)
        {
            ReqData = reqDataPrepBox;
        }
        public Object ReqData { get; set; }
    }
}
