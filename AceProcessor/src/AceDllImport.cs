using Infrastructure;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Utilities;

namespace AceProcessor
{
    /// <summary>
    /// ACE log type
    /// </summary>
    internal enum ACELogType
    {
        /// <summary>
        /// Module exception log type
        /// </summary>
        ACE_ERR_EXCEPTION,

        /// <summary>
        /// Logs to save as information in module log
        /// </summary>
        ACE_INFO
    }


    /// <summary>
    /// Wraps the native engine entry points so the communicator can be given another
    /// implementation.
    /// </summary>
    public interface IAceDllImport
    {
        void InitializeOpenMP(int threadCount);
        void RegisterCallbacks(Action<string, string, string, string, int> responseCallback, Action<string, int> loggingCallback, Action<int> progressCallback);
        void SendRequestToACE(ACEDataStructure aceDataStructure);
        void SendCancelRequestToACE(string requestId, int length);
        void SendCLFToACE(string productId, string balloons, string presets, string sensitivity);

    }
    /// <summary>
    /// Binds to the exported functions of ACE.dll; every native call that returns 0 is treated as
    /// failed and logged.
    /// </summary>
    internal class AceDllImport : IAceDllImport
    {
        /// <summary>
        /// Delegate function for ACE response
        /// </summary>
        /// <param name="responseString">Response strung</param>
        /// <param name="requestId">Request ID</param>
        /// <param name="operationType">Operation type</param>
        /// <param name="statusMessage">Status message</param>
        public delegate void DelegateFuncACEResponse(string responseString,string requestId,string operationType,string statusMessage,int status);

        /// <summary>
        /// Delegate function for ACE logging
        /// </summary>
        /// <param name="type">Log type</param>

        public delegate void DelegateFuncLogger(string responseString, int type);

        /// <summary>
        /// Delegate function for ACE progress
        /// </summary>
        /// <param name="progress">Progress ID</param>
        public delegate void DelegateFuncProgress(int progress);

        #region Ace Declarations
        /// <summary>
        /// The delegates are kept in fields so the garbage collector cannot collect them while
        /// native code still holds their function pointers.
        /// </summary>
        DelegateFuncACEResponse actionResponse;
        DelegateFuncLogger actionLogger;
        DelegateFuncProgress actionProgress;

        //Extern functions
        [DllImport("ACE.dll")]
        private extern static void InitializeOpenMP(int threadCount);

        [DllImport("ACE.dll")]
        private extern static int RegisterCallbacks([MarshalAs(UnmanagedType.FunctionPtr)] DelegateFuncACEResponse delFunc, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateFuncLogger delFuncLogger, [MarshalAs(UnmanagedType.FunctionPtr)] DelegateFuncProgress delFuncProgress);
        
        /// <summary>
        /// The message goes as a byte array with its byte length, while IDs and operation type go
        /// as strings with their character counts.
        /// </summary>
        [DllImport("ACE.dll")]
        private extern static int ProcessRequest(byte[] msgStr, int msglength, string reqId, int reqIdlength, string opType, int opTypelength);

        [DllImport("ACE.dll")]
        private extern static int ClfData(string productId, string balloons, string presets, string sensitivity);

        [DllImport("ACE.dll")]
        private extern static int CancelRequest(string requestId, int length);

        /// <summary>
        /// functions to register the callback functions to get messages from ACE
        /// </summary>
        /// <param name="responseCallback">Response delegate</param>
        /// <param name="loggingCallback">Log delegate</param>
        /// <param name="progressCallback">Progress delegate</param>
        void IAceDllImport.RegisterCallbacks(Action<string, string, string, string, int> responseCallback, Action<string, int> loggingCallback, Action<int> progressCallback)
        {
            // Each Action is wrapped in the matching native delegate type so it can be marshaled
            // as a function pointer.
            actionResponse = new DelegateFuncACEResponse(responseCallback);
            actionLogger = new DelegateFuncLogger(loggingCallback);
            actionProgress = new DelegateFuncProgress(progressCallback);

            // A zero result means registration failed, and the engine then has no way to return
            // responses.
            if (RegisterCallbacks(actionResponse, actionLogger, actionProgress) == 0)
            {
                PredictionLogger.Error("RegisterCallbacks failed");
            }
        }

        void IAceDllImport.InitializeOpenMP(int threadCount)
        {
            InitializeOpenMP(threadCount);
            PredictionLogger.Information($"ACE OpenMP initialized with {threadCount} threads");
        }

        /// <summary>
        /// function to send a request to ACE module
        /// </summary>
        /// <param name="aceDataStructure">Ace Data Structure</param>
        void IAceDllImport.SendRequestToACE(ACEDataStructure aceDataStructure)
        {
            // ASCII encoding turns every non-ASCII character into a question mark, so payloads
            // should hold only ASCII text; the length sent is the byte count, for example 12 bytes
            // for a 12-character payload.
            byte[] dataToSend = Encoding.ASCII.GetBytes(aceDataStructure.Data);

            if (ProcessRequest(dataToSend, dataToSend.Length, aceDataStructure.RequestID, aceDataStructure.RequestID.Length,
                aceDataStructure.OperationType, aceDataStructure.OperationType.Length) == 0)
            {
                PredictionLogger.Error("SendRequestToACE failed for OpType: " + aceDataStructure.OperationType);
            }
        }

        /// <summary>
        /// function to send the CLF to ACE module
        /// </summary>
        /// <param name="productId">Product ID</param>
        /// <param name="balloons">Balloons</param>
        /// <param name="presets">Presets</param>
        /// <param name="sensitivity">Sensitivity</param>
        void IAceDllImport.SendCLFToACE(string productId, string balloons, string presets, string sensitivity)
        {
            if (ClfData(productId, balloons, presets, sensitivity) == 0)
            {
                PredictionLogger.Error("SendCLFToACE failed for " + productId);
            }
        }
        /// <summary>
        /// Send Cancel Request To ACE
        /// </summary>
        /// <param name="requestId">Request ID</param>
        /// <param name="length">Request ID Length</param>
        public void SendCancelRequestToACE(string requestId, int length)
        {
            if (CancelRequest(requestId, length) == 0)
            {
                PredictionLogger.Error("SendCancelRequestToACE failed for" + requestId);
            }
        }
        #endregion
    }
}
