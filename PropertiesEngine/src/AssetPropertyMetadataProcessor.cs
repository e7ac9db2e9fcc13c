using System.Collections.Concurrent;
using System.IO;
using Utilities;

namespace PropertiesEngine;

/// <summary>
/// The MetadataStorageSettings section of appsettings.json.
/// </summary>
public class MetadataStorageSettings
{
}

public interface IAssetPropertyMetadataProcessor
{
    PropertyModel GetProperty(string assetType);
}

/// <summary>
/// Reads the property template of an asset type from "&lt;assetType&gt;.json" in the Backend
/// folder's "Metadata/Asset Properties", once, and hands out that model with the type as its class
/// name. A missing or broken template gives null.
/// </summary>
public class AssetPropertyMetadataProcessor : IAssetPropertyMetadataProcessor
{
    private readonly ConcurrentDictionary<string, PropertyModel> _models = new ConcurrentDictionary<string, PropertyModel>();

    public PropertyModel GetProperty(string assetType)
    {
        return _models.GetOrAdd(assetType, type =>
        {
            string path = Path.Combine(FilePathHelper.GetPropertiesFilePath(), type + ".json");
            if (!File.Exists(path))
            {
                PredictionLogger.Error("Property template not found: " + path);
                return null;
            }
            var result = PropertyParser.DeserializePropertiesJson(File.ReadAllText(path));
            if (!result.IsSuccess)
            {
                PredictionLogger.Error(result.Error.Exception, "Invalid property template: " + path);
                return null;
            }
            result.ResultValue.AssetClassName = type;
            return result.ResultValue;
        });
    }
}
