/*
 * Leaf template for a single property: SetObject reads the JSON into a Property, and the tree
 * methods give it a path and Id and store it in a PropertyModel under that Id.
 */
using Newtonsoft.Json.Linq;

namespace PropertiesEngine;

internal sealed class PropertyJsonParsingTemplate : BasePropertyJsonParsingTemplate
{
    private Property _property;

    public override void SetObject(JToken token, Newtonsoft.Json.JsonSerializer jsonSerializer)
    {
        _property = token.ToObject<Property>();
    }

    /// <summary>
    /// Path is parent path plus separator plus the stored name, which may come from the JSON
    /// instead of the assigned Name.
    /// </summary>
    public override void AddToPropertyModelTree(PropertyModel propertyModel, CompositeProperty compositeProperty, string separator)
    {
        var name = GetName();

        _property.Path = compositeProperty.Path + separator + name;
        _property.Name = name;

        // A JSON-supplied Id is kept; only an empty one is derived from the path.
        if (string.IsNullOrEmpty(_property.Id))
        {
            _property.Id = GuidUtility.Create(_property.Path).ToString();
        }

        compositeProperty.Properties.Add(_property.Id.ToString());
        propertyModel.Properties[_property.Id.ToString()] = _property;
    }

    public override PropertyModel BuildPropertyModelTree(string rootPath, string separator)
    {
        // When the property is itself the root, its path is rootPath plus separator plus name, so
        // "/" + "/" + "width" gives //width, and its Id is always recomputed from that path.
        _property.Path = rootPath + separator + GetName();
        _property.Id = GuidUtility.Create(_property.Path).ToString();

        // The wrapper composite has only its Path set; its Properties set is not given the
        // property's id.
        var propertyModel = new PropertyModel()
        {
            RootProperty = new CompositeProperty
            {
                Path = rootPath,
            }
        };
        propertyModel.Properties.Add(_property.Id.ToString(), _property);

        return propertyModel;
    }

    private string GetName()
    {
        return _property.Name ?? Name;
    }
}
