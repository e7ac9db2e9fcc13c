/*
 * Reads the encryption version number and the encrypted payload out of a JSON document. A nested
 * "ProjectData" object is preferred over top-level fields. Callers use the version to pick a key
 * from Hasher.VersionToKeyIVMap before decrypting the payload.
 */
using Newtonsoft.Json.Linq;

namespace Utilities
{
    public static class EncryptDecryptHelper
    {
        private const string ENCRYPTVESRION = "EncryptVesrion";
        private const string ENCRYPTVERSION = "EncryptVersion";
        private const string DATA = "Data";
        private const string PROJECTDATA = "ProjectData";

        public static int GetEncryptVersion(string fileContent)
        {
            int version = 0;
            // Text that is not valid JSON throws a JsonReaderException here and is not caught.
            JObject obj = JObject.Parse(fileContent);
            // Lookup order is ProjectData.EncryptVersion, then a top-level "EncryptVesrion", then
            // a top-level "EncryptVersion". The first key found wins, and 0 is returned when none
            // is present.
            if (obj.TryGetValue(PROJECTDATA, out JToken projectJsonOject))
            {
                version = projectJsonOject.Value<int>(ENCRYPTVERSION);
            }
            else if (obj.TryGetValue(ENCRYPTVESRION, out JToken encrytToken))
            {
                version = encrytToken.Value<int>();
            }
            else if (obj.TryGetValue(ENCRYPTVERSION, out JToken encrytToken1))
            {
                version = encrytToken1.Value<int>();
            }

            return version;
        }

        public static string GetEncryptedData(string fileContent)
        {
            string encryptedData = string.Empty;
            JObject obj = JObject.Parse(fileContent);
            if (obj.TryGetValue(PROJECTDATA, out JToken projectJsonOject))
            {
                // If "ProjectData" exists, only its nested "Data" is used and a top-level "Data"
                // is ignored. If neither is present, the result stays an empty string.
                encryptedData = projectJsonOject.Value<string>(DATA);
            }
            else if (obj.TryGetValue(DATA, out JToken value))
            {
                encryptedData = value.Value<string>();
            }

            return encryptedData;
        }
    }
}
