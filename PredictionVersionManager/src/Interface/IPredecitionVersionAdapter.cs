using Newtonsoft.Json;
using PredictionDTO.Projects;

namespace PredictionVersionManager.Interface
{
    public interface IPredecitionVersionAdapter
    {
        /// <summary>
        /// Deserialize SaveModel Json string to object based on the version
        /// </summary>
        /// <param name="data">SaveModel data in json string</param>
        /// <returns>SaveModel as object</returns>
        SaveProjectModel GetSaveProjectModel(string data, JsonSerializerSettings settings);
        /// <summary>
        /// Reads a project saved in the group-based format and returns it converted to the
        /// tag-based model.
        /// </summary>
        SaveProjectModel GetSaveProjectModelWithTags(string data, JsonSerializerSettings settings);
    }
}
