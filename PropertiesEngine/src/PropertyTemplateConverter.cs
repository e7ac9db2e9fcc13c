/*
 * Json.NET converter that maps a node's kind field to a parse template type, creates that template
 * and lets it read the node. The type table is built once from the assembly's classes assignable
 * to BasePropertyJsonParsingTemplate, each keyed by its lowercased name with the template suffix
 * removed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PropertiesEngine;

public sealed class PropertyTemplateConverter : JsonConverter
{
    private static readonly string Kind = "kind";
    private static readonly string DefaultProperty = "property";
    private static readonly string PropertyParsingTemplate = "propertyjsonparsingtemplate";
    private static readonly Dictionary<string, Type> LookUp;

    static PropertyTemplateConverter()
    {
        LookUp = new Dictionary<string, Type>();
        foreach (var type in typeof(BasePropertyJsonParsingTemplate).Assembly.GetTypes())
        {
            if (typeof(BasePropertyJsonParsingTemplate).IsAssignableFrom(type))
            {
                // ObjPropertyJsonParsingTemplate becomes obj and PropertyJsonParsingTemplate
                // becomes property; the base class itself is included, under base.
                string name = RemoveEndSubstring(type.Name.ToLowerInvariant(), PropertyParsingTemplate);
                LookUp.Add(name, type);
            }
        }
    }

    public override bool CanConvert(Type objectType)
    {
        return typeof(BasePropertyJsonParsingTemplate).IsAssignableFrom(objectType);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.StartObject)
        {
            JObject item = JObject.Load(reader);
            // A node with no kind is treated as property; kinds match case-sensitively against the
            // lowercased keys.
            string kind = (item[Kind] == null) ? DefaultProperty : item[Kind].Value<string>();

            if (LookUp.ContainsKey(kind))
            {
                // ToObject only creates the instance; SetObject then fills it from the same node
                // with the calling serializer, so nested children pass through this converter too.
                existingValue = item.ToObject(LookUp[kind]);

                var typeObj = existingValue as BasePropertyJsonParsingTemplate;
                typeObj.SetObject(item, serializer);
                return typeObj;
            }
        }

        // A non-object token or an unknown kind returns existingValue unchanged.
        return existingValue;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        JObject json = JObject.FromObject(value);
        serializer.Serialize(writer, json);
    }

    private static string RemoveEndSubstring(string original, string substringToRemove)
    {
        if (original.Equals(substringToRemove))
        {
            return DefaultProperty;
        }

        string result = original.EndsWith(substringToRemove)
            ? original.Replace(substringToRemove, string.Empty)
            : original;
        return result;
    }
}
