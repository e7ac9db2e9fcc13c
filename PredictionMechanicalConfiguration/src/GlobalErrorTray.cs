/*
 * Keeps process-wide error trays shown to the user: rigging errors per array, parsed from JSON,
 * and venue plane errors grouped by message. ArrayErrors holds one array's error JSON and turns it
 * into display messages, filling numeric placeholders in metric or converted units.
 * GlobalErrorTray stores both kinds in static concurrent dictionaries and raises ErrorCountChanged
 * with the new count as entries come and go. It also offers copies and reset methods so that undo
 * and redo can save and restore both trays.
 */
using Newtonsoft.Json.Linq;
using PredictionDTO.ArrayTemplate;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System;
using Infrastructure;
using Utilities;

namespace PredictionMechanicalConfiguration
{
    public class ArrayErrors
    {
        /// <summary>
        /// JSON keys read from each error object: the message text, the placeholder values and the
        /// error level.
        /// </summary>
        private const string ERROR_MSG = "displayMsg";
        private const string ERROR_NUM_VALUE = "numValue";
        private const string ERROR_LEVEL = "errorLevel";

        public JArray RiggingErrorsJson { get; set; }

        public ArrayErrors(JArray riggingErrorsJson)
        {
            RiggingErrorsJson = riggingErrorsJson;

        }

        /// <summary>
        /// Builds one ErrorDetails per JSON object, with its level taken from errorLevel and the
        /// MECHANICAL screen. An array under numValue fills %S1, %S2 and so on in order. A single
        /// value fills %S. Without numValue the message is left unchanged.
        /// </summary>
        public List<ErrorDetails> GetErrorDetailsForDisplay(MeasuringUnitType appMeasuringUnitType)
        {
            List<ErrorDetails> errorDetails = new List<ErrorDetails>();
            var isConversionNeeded = appMeasuringUnitType != MeasuringUnitType.METRIC;
            foreach (var error in RiggingErrorsJson.Children().OfType<JObject>())
            {
                var errorMessage = error.Value<string>(ERROR_MSG);
                if (error.TryGetValue(ERROR_NUM_VALUE, out JToken numValues))
                {
                    int index = 1;
                    if (numValues.Type == JTokenType.Array)
                    {
                        foreach (var numValue in numValues.Children())
                        {
                            errorMessage = PrepErrorMessage("%S" + index, isConversionNeeded, errorMessage,
                                numValue.Value<float>());
                            index++;
                        }
                    }
                    else
                    {
                        var number = numValues.Value<string>();
                        if (number != null)
                        {
                            // The value is parsed with the invariant culture, independent of the
                            // app's current culture.
                            errorMessage = PrepErrorMessage("%S", isConversionNeeded, errorMessage,
                                float.Parse(number, CultureInfo.InvariantCulture));
                        }
                    }
                }

                errorDetails.Add(new ErrorDetails((ErrorLevel_t)error.Value<int>(ERROR_LEVEL), errorMessage,
                    ErrorInScreen_t.MECHANICAL));
            }

            return errorDetails;
        }

        /// <summary>
        /// The letter right after the token picks the unit: M for meters, W for kilograms. The
        /// token and that letter are replaced by the number and the unit. Example: "Load %S1W" with
        /// 12.3 in metric becomes "Load 13 kg ". Any other letter makes only the token be replaced,
        /// by the raw number, and the letter stays.
        /// </summary>
        private string PrepErrorMessage(string tokenId, bool isConversionNeeded, string errorMsg, float numValue)
        {
            var dimentionType = errorMsg.Substring(errorMsg.IndexOf(tokenId) + tokenId.Length, 1);
            double number;
            string unit;

            switch (dimentionType)
            {
                case "M":
                    if (isConversionNeeded)
                    {
                        // A converted length is rounded to whole feet, while a metric length is
                        // shown as given.
                        number = Math.Round(((double)numValue).ConvertMetersToFeet());
                        unit = " ft ";
                    }
                    else
                    {
                        number = numValue;
                        unit = " m ";
                    }

                    break;
                case "W":
                    if (isConversionNeeded)
                    {
                        number = Math.Ceiling(((double)numValue).ConvertKgToPounds());
                        unit = " lbs ";
                    }
                    else
                    {
                        number = Math.Ceiling(numValue);
                        unit = " kg ";
                    }

                    break;
                default:
                    dimentionType = string.Empty;
                    unit = string.Empty;
                    number = numValue;
                    break;
            }

            return errorMsg.Replace(tokenId + dimentionType, number + unit);
        }
    }

    public static class GlobalErrorTray
    {
        private const string TAG_RIGGING_ERRORS = "riggingErrors";
        /// <summary>
        /// Rigging errors keyed by array id.
        /// </summary>
        private static ConcurrentDictionary<string, ArrayErrors> mechanicalErrorsTray = new();
        /// <summary>
        /// Plane errors keyed by message text, each holding the ids of the planes with that error.
        /// </summary>
        private static ConcurrentDictionary<string, List<string>> planeErrorsTray = new();
        /// <summary>
        /// Raised with the value of GetErrorTrayCount and a null sender.
        /// </summary>
        public static event EventHandler? ErrorCountChanged;

        /// <summary>
        /// A null ArrayIds clears both trays. Otherwise only the named arrays' rigging errors are
        /// removed and the plane errors stay. The event fires only if the count changed.
        /// </summary>
        public static void ArrayRemoved(object? sender, EventArgs e)
        {
            var count = GetErrorTrayCount();
            if (((ArrayDeletedEventArgs)e).ArrayIds == null)
            {
                mechanicalErrorsTray.Clear();
                planeErrorsTray.Clear();
            }
            else
            {
                foreach (var arrayId in ((ArrayDeletedEventArgs)e).ArrayIds)
                {
                    mechanicalErrorsTray.TryRemove(arrayId, out var _);
                }
            }

            if (count != GetErrorTrayCount())
            {
                ErrorCountChanged?.Invoke(null, new ErrorCountChangedEventArgs(GetErrorTrayCount()));
            }
        }

        /// <summary>
        /// JSON without riggingErrors leaves the tray unchanged.
        /// </summary>
        public static void UpdateGlobalErrorTray(string arrayId, in string riggingErrors)
        {
            var errorsObj = JObject.Parse(riggingErrors);
            if (errorsObj.TryGetValue(TAG_RIGGING_ERRORS, out var ridingErrors1))
            {
                UpdateMechanicalErrorTray(arrayId, (JArray)ridingErrors1);
            }
            // Note - No error case is not checked as dirty array will be checked only when recopy
        }

        /// <summary>
        /// Counts arrays with errors plus distinct plane messages, not planes. Example: two arrays
        /// and one message covering five planes give 3.
        /// </summary>
        public static int GetErrorTrayCount()
        {
            return mechanicalErrorsTray.Count + planeErrorsTray.Count;
        }

        /// <summary>
        /// Lists the mechanical entries first. Each plane message then follows with the message as
        /// its header and the comma-joined plane ids as both its id and its detail text.
        /// </summary>
        public static List<GlobalErrorsDTO> GetGlobalErrorTray(MeasuringUnitType appMeasuringUnitType)
        {
            var globalErrorsDTO = new List<GlobalErrorsDTO>();
            //Fill mechanical errors first
            foreach (var mechanicalError in mechanicalErrorsTray)
            {
                var globalErr = new GlobalErrorsDTO(mechanicalError.Key)
                {
                    ErrorDetails = mechanicalError.Value.GetErrorDetailsForDisplay(appMeasuringUnitType)
                };

                globalErrorsDTO.Add(globalErr);
            }

            foreach (var planeError in planeErrorsTray)
            {
                var planeIds = string.Join(",", planeError.Value);
                var globalErr = new GlobalErrorsDTO(planeIds)
                {
                    ErrorHeader = planeError.Key,
                    ErrorDetails = new List<ErrorDetails>
                    {
                        new(ErrorLevel_t.ERROR, planeIds, ErrorInScreen_t.VENUE)
                    }
                };
                globalErrorsDTO.Add(globalErr);
            }

            return globalErrorsDTO;
        }

        /// <summary>
        /// Replacing an existing entry keeps the count, so the event fires only for a new array, or
        /// when an empty array removed an entry.
        /// </summary>
        private static void UpdateMechanicalErrorTray(string arrayId, JArray riggingErrors)
        {
            if (riggingErrors.Count > 0)
            {
                var isNewError = !mechanicalErrorsTray.ContainsKey(arrayId);

                mechanicalErrorsTray[arrayId] = new ArrayErrors(riggingErrors);
                if (isNewError)
                {
                    ErrorCountChanged?.Invoke(null, new ErrorCountChangedEventArgs(GetErrorTrayCount()));
                }
            }
            else
            {
                if (mechanicalErrorsTray.TryRemove(arrayId, out _))
                {
                    ErrorCountChanged?.Invoke(null, new ErrorCountChangedEventArgs(GetErrorTrayCount()));
                }
            }
        }

        /// <summary>
        /// Both ids then share one ArrayErrors instance. The event fires even when nothing changed.
        /// </summary>
        public static void CopyAndUpdateMechanicalErrorTray(string arrayIdToCopyError, string arrayIdToPasteError)
        {
            if (mechanicalErrorsTray.TryGetValue(arrayIdToCopyError, out var ridingErrorsJson))
            {
                mechanicalErrorsTray[arrayIdToPasteError] = ridingErrorsJson;
            }
            else
            {
                //If no error is present for arrayIdToCopyError remove the one of arrayIdToPasteError as error wont be checked during paste
                mechanicalErrorsTray.TryRemove(arrayIdToPasteError, out _);
            }

            ErrorCountChanged?.Invoke(null, new ErrorCountChangedEventArgs(GetErrorTrayCount()));
        }

        public static void UpdateGlobalErrorTray()
        {
            ErrorCountChanged?.Invoke(null, new ErrorCountChangedEventArgs(GetErrorTrayCount()));
        }


        /// <summary>
        /// Adding ids to a known message keeps the count and raises no event. A new message stores
        /// the caller's list itself, so later changes to that list show in the tray.
        /// </summary>
        public static void UpdatePlanesErrorTray(string errorMsg, List<string> planeIds)
        {
            if (string.IsNullOrEmpty(errorMsg))
            {
                RemovePlanesFromErrorTray(planeIds);
                return;
            }

            if (planeErrorsTray.TryGetValue(errorMsg, out var planeIdsInDict))
            {
                foreach (var planeId in planeIds)
                {
                    if (!planeIdsInDict.Contains(planeId))
                    {
                        planeIdsInDict.Add(planeId);
                    }
                }
            }
            else
            {
                planeErrorsTray.TryAdd(errorMsg, planeIds);
                ErrorCountChanged?.Invoke(null, new ErrorCountChangedEventArgs(GetErrorTrayCount()));
            }
        }

        /// <summary>
        /// Takes each id out of every message's list, then drops each message left empty, raising
        /// the event once per dropped message.
        /// </summary>
        private static void RemovePlanesFromErrorTray(List<string> planeIds)
        {
            foreach (var planeId in planeIds)
            {
                foreach (var planeError in planeErrorsTray)
                {
                    if (planeError.Value.Contains(planeId))
                    {
                        planeError.Value.Remove(planeId);
                    }
                }
            }

            var errorsToRemove = new List<string>();
            foreach (var planeError in planeErrorsTray)
            {
                if (planeError.Value.Count == 0)
                {
                    errorsToRemove.Add(planeError.Key);
                }
            }

            foreach (var keyToRemove in errorsToRemove)
            {
                planeErrorsTray.TryRemove(keyToRemove, out _);
                ErrorCountChanged?.Invoke(null, new ErrorCountChangedEventArgs(GetErrorTrayCount()));
            }
        }

        /// <summary>
        /// Copies each list, so a snapshot saved for undo is unaffected by later tray changes.
        /// </summary>
        public static Dictionary<string, List<string>> GetPlaneErrors()
        {
            var planeErrors = new Dictionary<string, List<string>>();
            foreach (var planeError in planeErrorsTray)
            {
                var newList = new List<string>();
                newList.AddRange(planeError.Value);
                planeErrors.Add(planeError.Key, newList);
            }

            return planeErrors;
        }

        /// <summary>
        /// Copies only the dictionary, so the ArrayErrors objects are shared with the tray.
        /// </summary>
        public static Dictionary<string, ArrayErrors> GetMechanicalErrors()
        {
            return new Dictionary<string, ArrayErrors>(mechanicalErrorsTray);
        }

        /// <summary>
        /// The snapshot's lists become the tray's own lists. The event always fires.
        /// </summary>
        public static void ResetPlaneErrorsOnUndoRedo(Dictionary<string, List<string>>? planeErrors)
        {
            planeErrorsTray = new ConcurrentDictionary<string, List<string>>(planeErrors);
            ErrorCountChanged?.Invoke(null, new ErrorCountChangedEventArgs(GetErrorTrayCount()));
        }

        public static void ResetMechanicalErrorsOnUndoRedo(Dictionary<string, ArrayErrors>? mechanicalErrors)
        {
            mechanicalErrorsTray = new ConcurrentDictionary<string, ArrayErrors>(mechanicalErrors);
            ErrorCountChanged?.Invoke(null, new ErrorCountChangedEventArgs(GetErrorTrayCount()));
        }
    }
}
