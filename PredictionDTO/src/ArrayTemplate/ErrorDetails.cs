/*
 * One error entry: a level, the screen it belongs to and a display message. The lowercase property
 * names are used as they stand in serialized output.
 */
using Newtonsoft.Json;
using System.Text.Json;
using Utilities;

namespace PredictionDTO.ArrayTemplate
{
    public class ErrorDetails
    {
        public ErrorLevel_t errorLevel { get; set; }
        public ErrorInScreen_t errorInScreen { get; set; }

        public string displayMessage { get; set; }

        /// <summary>
        /// The screen argument is optional and defaults to ErrorInScreen_t.UNKNOWN when the caller
        /// leaves it out.
        /// </summary>
        public ErrorDetails(ErrorLevel_t errorLevel_T, string errorMsg, ErrorInScreen_t errorInScreen_T = ErrorInScreen_t.UNKNOWN)
        {
            errorLevel = errorLevel_T;
            errorInScreen = errorInScreen_T;
            displayMessage = errorMsg;
        }
    }
}
