/*
 * Loads the prediction-systems data on construction: it combines the folder from
 * PredictionSystemsFilePathHelper with NewPredictionSystems.json, reads the file through
 * FilePathHelper, and deserializes the text into PredictionSystems.
 */
using Newtonsoft.Json;
using PredictionSystems.Interfaces;
using System.IO;
using Utilities;

namespace PredictionSystems
{
    public class PredictionModel : IPredictionModel
    {
        public NewPredicitonSystems PredictionSystems { get; set; } = new NewPredicitonSystems();
        /// <summary>
        /// With Auto, any $type names in the file choose the concrete subclasses, such as entries
        /// in lists of ArraySystemBase.
        /// </summary>
        JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };
        public PredictionModel()
        {
            var folderPath = PredictionSystemsFilePathHelper.GetPredictionSystemsFilePath();
            var filePath = System.IO.Path.Combine(folderPath, "NewPredictionSystems.json");
            var fileContent = FilePathHelper.GetFileContent(filePath, AppSettingsHelper.IsEncrypted);
            PredictionSystems = JsonConvert.DeserializeObject<NewPredicitonSystems>(fileContent, settings);
        }
    }
}
