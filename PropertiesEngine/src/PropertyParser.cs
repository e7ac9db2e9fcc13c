/*
 * Turns a properties JSON string into a PropertyModel. A serializer fitted with
 * PropertyTemplateConverter picks the root template, which then builds the tree from root path /
 * with / as separator.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace PropertiesEngine;

public static class PropertyParser
{
    private static readonly JsonSerializer Serializer;
    private const string PropertyJsonPathSeparator = "/";
    private const string RootPath = "/";

    static PropertyParser()
    {
        var serializer = new JsonSerializer();
        serializer.Converters.Add(new PropertyTemplateConverter());
        Serializer = serializer;
    }

    public static Result<PropertyModel> DeserializePropertiesJson(string propertiesJsonContent)
    {
        // A null input throws here, before the try block, so it does not become a failure result.
        var bytes = Encoding.UTF8.GetBytes(propertiesJsonContent);
        try
        {
            using var stream = new MemoryStream(bytes);
            using var reader = new JsonTextReader(new StreamReader(stream));
            var child = Serializer.Deserialize<BasePropertyJsonParsingTemplate>(reader);
            var model = child.BuildPropertyModelTree(RootPath, PropertyJsonPathSeparator);
            return Result<PropertyModel>.Ok(model);
        }
        catch (Exception ex)
        {
            // Any parse or build error comes back as an InvalidPropertyJsonFile failure that wraps
            // the exception, rather than being thrown.
            return Result<PropertyModel>.Failure(Error.CreateFromEnum(PropertyParserErrorTypes.InvalidPropertyJsonFile, false, ex));
        }
    }
}
