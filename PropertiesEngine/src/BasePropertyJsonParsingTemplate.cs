/*
 * Base for parse templates. The converter builds a subclass from a JSON node and SetName supplies
 * its entry name. BuildPropertyModelTree (for the root) or AddToPropertyModelTree (for children)
 * then places it in a PropertyModel, and composite nodes recurse through ParseInternal.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PropertiesEngine;

internal abstract class BasePropertyJsonParsingTemplate
{
    public abstract void SetObject(JToken token, Newtonsoft.Json.JsonSerializer jsonSerializer);

    protected string Name { get; set; }

    public void SetName(string name)
    {
        Name = name;
    }

    protected const string ChildPropertiesIdentifier = "values";
    public abstract void AddToPropertyModelTree(PropertyModel propertyModel, CompositeProperty compositeProperty, string separator);
    public abstract PropertyModel BuildPropertyModelTree(string rootPath, string separator);


    protected void ParseInternal(CompositeProperty compositeProperty, IEnumerable<BasePropertyJsonParsingTemplate> properties, PropertyModel propertyModel, string path, string separator)
    {
        // A name read from the JSON wins over the one given by SetName.
        var name = compositeProperty.Name ?? Name;

        compositeProperty.Path = path;
        compositeProperty.Name = name;

        // An Id given in the JSON is kept; only an empty one is derived from the path, which must
        // already be set above.
        if (string.IsNullOrEmpty(compositeProperty.Id))
        {
            compositeProperty.Id = GuidUtility.Create(compositeProperty.Path).ToString();
        }

        foreach (var property in properties)
            property.AddToPropertyModelTree(propertyModel, compositeProperty, separator);
    }
}
