/*
 * Wraps Serilog's static Log so callers log through one class. Error and Information pass their
 * arguments straight through. The Debug overloads do their work on a thread-pool task instead.
 * Each value is serialized to JSON with Json.NET and passed to Hasher.EncryptStringData. The
 * returned text and the version it reports are appended to the message template, and the result is
 * written at Debug level. Output depends on the global Serilog logger being configured before
 * these calls.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Utilities
{
    public static class PredictionLogger
    {
        public static void Error(Exception exception, string messageTemplate)
        {
            Log.Error(exception, messageTemplate);
        }

        public static void Error<T>(string messageTemplate, T propertyValue)
        {
            Log.Error(messageTemplate, propertyValue);
        }

        public static void Error(string messageTemplate)
        {
            Log.Error(messageTemplate);
        }

        public static void Information(string messageTemplate, params object[] propertyValues)
        {
            Log.Information(messageTemplate, propertyValues);
        }

        public static void Information(string messageTemplate)
        {
            Log.Information(messageTemplate);
        }

        public static void Debug<T0, T1>(string messageTemplate, T0 propertyValue0, T1 propertyValue1)
        {
            // The caller returns before serialization runs. A Debug line may therefore appear
            // after lines logged later on the calling thread, and an exception thrown inside the
            // task never reaches the caller.
            Task.Run(() =>
            {
                var theValue0Json = JsonConvert.SerializeObject(propertyValue0);
                var theValue1Json = JsonConvert.SerializeObject(propertyValue1);
                var encryptValue0 = Hasher.EncryptStringData(theValue0Json, out int version0);
                var encryptValue1 = Hasher.EncryptStringData(theValue1Json, out int version1);
                // The values go into the template text itself, not into structured properties.
                // This overload writes "Encrypted Value : " with a space before the colon, while
                // the single-value overloads write "Encrypted Value: ".
                string newTemplate = messageTemplate +
                    " Encryption Version: " + version0 + " Encrypted Value : " + encryptValue0 +
                    " Encryption Version: " + version1 + " Encrypted Value : " + encryptValue1;
                Log.Debug(newTemplate);
            });
        }

        public static void Debug<T>(string messageTemplate, T propertyValue)
        {
            Task.Run(() =>
            {
                var theValueJson = JsonConvert.SerializeObject(propertyValue);
                var encryptValue = Hasher.EncryptStringData(theValueJson, out int version);
                string newTemplate = messageTemplate + " Encryption Version: " + version + " Encrypted Value: " + encryptValue;
                Log.Debug(newTemplate);
            });
        }

        /// <summary>
        /// Skips JSON, so a string is encrypted as it is rather than as a quoted JSON string; for
        /// example, abc is sent as abc, not "abc".
        /// </summary>
        public static void DebugWithoutSerialization(string messageTemplate, string data)
        {
            Task.Run(() =>
            {
                var encryptValue = Hasher.EncryptStringData(data, out int version);
                string newTemplate = messageTemplate + " Encryption Version: " + version + " Encrypted Value: " + encryptValue;
                Log.Debug(newTemplate);
            });
        }
    }
}
