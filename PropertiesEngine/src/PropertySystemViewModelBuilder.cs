/*
 * Turns the selection's property leaves into the panel tree. The leaves are grouped by Id, then
 * the model's groups are walked recursively from the root; each group becomes a composite item
 * whose Values hold its child groups first and then the leaves it names. Any exception during the
 * build is returned as a failed Result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PropertiesEngine;

/// <summary>
/// Builds the panel's view tree from a property model: groups in template order, each property
/// taken from the selection's leaves with its Id. When several assets are selected (count above
/// one), a property whose values differ between them is marked as a conflict and shows no value.
/// </summary>
public static class PropertySystemViewModelBuilder
{
    public static Result<List<BasePropertyItemModel>> ConstructPropertyViewModelTree(List<Property> properties, PropertyModel model, uint count)
    {
        try
        {
            // One list per Id, holding that property as each selected asset supplied it; GetItem
            // compares within such a list.
            var byId = properties.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.ToList());
            return Result<List<BasePropertyItemModel>>.Ok(GetItems(model.RootProperty, model, byId, count));
        }
        catch (Exception ex)
        {
            // The failure is reported as a non-warning InvalidPropertyJsonFile error that carries
            // the exception.
            return Result<List<BasePropertyItemModel>>.Failure(Error.CreateFromEnum(PropertyParserErrorTypes.InvalidPropertyJsonFile, false, ex));
        }
    }

    private static List<BasePropertyItemModel> GetItems(CompositeProperty composite, PropertyModel model, Dictionary<string, List<Property>> byId, uint count)
    {
        var items = new List<BasePropertyItemModel>();
        foreach (var id in composite.CompositePropertyChildren)
        {
            // Group ids the model does not hold are skipped without error.
            if (model.CompositePropertyChildren.TryGetValue(id, out var child))
            {
                items.Add(new CompositePropertyItemModel
                {
                    Id = child.Id, Name = child.Name, Title = child.Title, Type = child.Type, State = child.State,
                    Label = child.Label, Metadata = child.Metadata, Class = child.Class, Layout = child.Layout, PossibleIcons = child.PossibleIcons,
                    Values = GetItems(child, model, byId, count),
                });
            }
        }
        foreach (var id in composite.Properties)
        {
            // A leaf that no selected asset supplied is left out of the panel.
            if (byId.TryGetValue(id, out var selected))
            {
                items.Add(GetItem(selected, count));
            }
        }
        return items;
    }

    private static PropertyItemModel GetItem(List<Property> selected, uint count)
    {
        var p = selected[0];
        // Values are compared as strings, so 3 and "3" agree while 3 and 4 conflict; with count 1
        // there is never a conflict, even if the list holds several entries.
        bool isConflict = count > 1 && selected.Any(x => !Equals(Convert.ToString(x.Value), Convert.ToString(p.Value)));
        // The first asset's leaf supplies every field; on conflict Value is null, and IsConflict
        // also stays true when that leaf was already marked. Value is written with the invariant
        // culture, while the comparison above uses the current one.
        return new PropertyItemModel
        {
            Id = p.Id, Name = p.Name, Title = p.Title, Type = p.Type, State = p.State,
            Value = isConflict ? null : Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture),
            IsConflict = isConflict || p.IsConflict,
            Min = p.Min, Max = p.Max, PossibleValues = p.PossibleValues, TabValues = p.TabValues,
            TitlePosition = p.TitlePosition, PlaceHolder = p.PlaceHolder, DependsOn = p.DependsOn,
            IsModified = p.IsModified, BoundTo = p.BoundTo, ReadOnly = p.ReadOnly,
            PlaceHolderClass = p.PlaceHolderClass, DecimalDigits = p.DecimalDigits, Unit = p.Unit,
            Label = p.Label, Metadata = p.Metadata, Icon = p.Icon, PreValue = p.PreValue,
            DirectEmitEvent = p.DirectEmitEvent, DoNotCallPropertyUpdate = p.DoNotCallPropertyUpdate, Class = p.Class,
        };
    }
}
