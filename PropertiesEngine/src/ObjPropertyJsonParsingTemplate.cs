/*
 * Parses a composite node. SetObject reads the node and turns each item under its values property
 * into a child template. The tree methods then give the composite its path and Id and register it
 * and its descendants in a PropertyModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PropertiesEngine;

internal sealed class ObjPropertyJsonParsingTemplate : BasePropertyJsonParsingTemplate
{
    private CompositeProperty _compositeProperty;
    private IEnumerable<BasePropertyJsonParsingTemplate> _commonProperties;

    public override void SetObject(JToken token, Newtonsoft.Json.JsonSerializer jsonSerializer)
    {
        _compositeProperty = token.ToObject<CompositeProperty>();
        _compositeProperty.CompositePropertyChildren = new HashSet<string>();
        _compositeProperty.Properties = new HashSet<string>();
        // The node must have a property whose name begins with values, since the loop below reads
        // from it.
        var valuesField = token.Values<JProperty>().FirstOrDefault(x => x.Name.StartsWith(ChildPropertiesIdentifier));
        var children = new List<BasePropertyJsonParsingTemplate>();

        foreach (var values in valuesField.Values())
        {
            // Going through the serializer lets the converter choose each child's template type
            // from its kind.
            var child = jsonSerializer.Deserialize<BasePropertyJsonParsingTemplate>(new JTokenReader(values));
            var nameField = values.Values<JProperty>().FirstOrDefault(x => x.Name.StartsWith("name"));
            // Each child needs a property whose name begins with name; its text becomes the
            // fallback name.
            child.SetName(nameField.Value.ToString());
            children.Add(child);
        }
        _commonProperties = children;
    }

    public override void AddToPropertyModelTree(PropertyModel propertyModel, CompositeProperty compositeProperty, string separator)
    {
        var path = compositeProperty.Path + separator + (_compositeProperty.Name ?? Name);
        ParseInternal(_compositeProperty, _commonProperties, propertyModel, path, separator);
        compositeProperty.CompositePropertyChildren.Add(_compositeProperty.Id.ToString());
        propertyModel.CompositePropertyChildren[_compositeProperty.Id.ToString()] = _compositeProperty;
    }

    public override PropertyModel BuildPropertyModelTree(string rootPath, string separator)
    {
        var propertyModel = new PropertyModel
        {
            RootProperty = _compositeProperty
        };

        // Children are attached before the root path is set, so they read the Path deserialized
        // from the JSON; when that is null, a child named size gets the path /size.
        foreach (var property in _commonProperties)
            property.AddToPropertyModelTree(propertyModel, _compositeProperty, separator);

        _compositeProperty.Path = rootPath;

        return propertyModel;
    }
}
