/*
 * Contract for fetching property models grouped under string keys and for applying string property
 * maps to one or more assets under a request id.
 */
using System.Collections.Generic;

namespace PropertiesEngine;

public interface IPropertyHandler
{
    Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false);
    void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId);
    void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId);

    /// <summary>
    /// The default returns an empty dictionary unless an implementer overrides it.
    /// </summary>
    Dictionary<string, object> GetPartialProperties(List<string> assetIds, string propertyKey) =>
        new Dictionary<string, object>();
}
