/*
 * Holds a property tree as two flat dictionaries keyed by id: composite nodes that list their
 * child nodes and leaf properties by id, and the leaf properties themselves, with RootProperty as
 * the entry node. The Add methods grow the tree by cloning an existing node as a template through
 * GetNewCompositeProperty or CreateCompositeProperty, which copy its structure, mint new ids and
 * register each new node and leaf in its dictionary. Removal unlinks leaves and prunes composites
 * left empty, walking upward. Every link is a string id, so the dictionaries and the id lists on
 * each node must be kept in step.
 */
using PredictionDTO.ArrayTemplate;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace PropertiesEngine
{
    [Serializable]
    public sealed class PropertyModel : ICloneable
    {
        public PropertyModel()
        {
            Properties = new Dictionary<string, Property>();
            CompositePropertyChildren = new Dictionary<string, CompositeProperty>();
        }

        public string AssetClassName { get; set; }

        public CompositeProperty RootProperty { get; set; }

        public Dictionary<string, CompositeProperty> CompositePropertyChildren { get; set; }

        public Dictionary<string, Property> Properties { get; set; }

        /// <summary>
        /// Clones each dictionary value under its existing key, so ids and cross-references stay
        /// valid in the copy; RootProperty must be non-null.
        /// </summary>
        public object Clone()
        {
            var propertyModel = new PropertyModel
            {
                AssetClassName = AssetClassName,
                RootProperty = (CompositeProperty)RootProperty.Clone()
            };

            foreach (var item in CompositePropertyChildren)
            {
                propertyModel.CompositePropertyChildren.Add(item.Key, (CompositeProperty)item.Value.Clone());
            }

            foreach (var item in Properties)
            {
                propertyModel.Properties.Add(item.Key, (Property)item.Value.Clone());
            }

            return propertyModel;
        }

        /// <summary>
        /// Returns null instead of throwing when id is not a key.
        /// </summary>
        public Property GetProperty(string id)
        {
            Properties.TryGetValue(id, out Property p);

            return p;
        }

        /// <summary>
        /// Linear scan on Name rather than the key; with duplicate names the first match wins, and
        /// null comes back if none matches.
        /// </summary>
        public CompositeProperty GetCompositeProperty(string name)
        {
            return CompositePropertyChildren.Values.FirstOrDefault((CompositeProperty x) => x.Name == name);
        }

        /// <summary>
        /// For the first composite with this Name, appends count children cloned from its first
        /// child with new Guid ids; no match means no change. The clone is built without a parent
        /// and linked here, so it is added once.
        /// </summary>
        public void AddPropertyChildren(string name, int count)
        {
            var items = CompositePropertyChildren.Values.FirstOrDefault(x => x.Name == name);
            if (items != null)
            {
                for (var i = 0; i < count; i++)
                {
                    var created = GetNewCompositeProperty(null, items.CompositePropertyChildren.FirstOrDefault(), "");
                    items.CompositePropertyChildren.Add(created.Id);
                }
            }
        }

        /// <summary>
        /// Same as AddPropertyChildren, but the template is the last existing child.
        /// </summary>
        public void AddChildrenToCompositeProperty(string name, int count)
        {
            var items = CompositePropertyChildren.Values.FirstOrDefault(x => x.Name == name);
            if (items != null)
            {
                for (var i = 0; i < count; i++)
                {
                    var created = GetNewCompositeProperty(null, items.CompositePropertyChildren.LastOrDefault(), "");
                    items.CompositePropertyChildren.Add(created.Id);
                }
            }
        }

        /// <summary>
        /// Looks the composite up by key and clones its second child count times, giving the i-th
        /// copy propertyIdPrefix[i]; it needs at least two children and at least count prefixes.
        /// </summary>
        public void AddCompositeProperty(string id, int count, List<string> propertyIdPrefix)
        {
            if (CompositePropertyChildren.TryGetValue(id, out CompositeProperty item))
            {
                for (var i = 0; i < count; i++)
                {
                    var created = CreateCompositeProperty(null, item.CompositePropertyChildren.ElementAt(1), propertyIdPrefix[i]);
                    item.CompositePropertyChildren.Add(created.Id);
                }
            }
        }

        /// <summary>
        /// Follows the first child at each level to a composite with no children; the loop body
        /// returns on its first pass, so it acts as a recursive if.
        /// </summary>
        public CompositeProperty GetLeafCompositePorperty(CompositeProperty parent)
        {
            var property = CompositePropertyChildren.Values.FirstOrDefault(x => x.Id == parent.CompositePropertyChildren.FirstOrDefault());
            while (property.CompositePropertyChildren.Count > 0)
            {
                return GetLeafCompositePorperty(property);
            }

            return property;
        }

        #region Fixed Properties

        /// <summary>
        /// Clones the template with a new Guid id and empty lists. For a template holding only
        /// children, the loop recurses on its first child with the clone as parent; that call links
        /// itself into the clone, so the loop ends after one pass and only the first-child chain is
        /// copied. The result is linked to parent when given and always registered in
        /// CompositePropertyChildren.
        /// </summary>
        private CompositeProperty GetNewCompositeProperty(CompositeProperty parent, string id, string propertyIdPrefix = "")
        {
            var oldProperty = CompositePropertyChildren.Values.FirstOrDefault(x => x.Id == id);
            var newProperty = (CompositeProperty)oldProperty.Clone();
            newProperty.CompositePropertyChildren.Clear();
            newProperty.Properties.Clear();
            newProperty.Id = Guid.NewGuid().ToString();
            while (oldProperty.CompositePropertyChildren.Count != 0 && oldProperty.Properties.Count == 0 && !newProperty.CompositePropertyChildren.Any())
            {
                GetNewCompositeProperty(newProperty, oldProperty.CompositePropertyChildren.FirstOrDefault(), "");
            }

            if (oldProperty.Properties.Count > 0)
            {
                foreach (var item in oldProperty.Properties)
                {
                    Property p = null;
                    Properties.TryGetValue(item, out p);
                    if (p != null)
                    {
                        var newPropertyValue = (Property)p.Clone();
                        // With a prefix the new id keeps only the second space-separated token of
                        // the old one, e.g. prefix "P1" and id "x 7" give "P1 7", and the name
                        // becomes that id; without one a new Guid is used and the name kept.
                        newPropertyValue.Id = string.IsNullOrEmpty(propertyIdPrefix) ? Guid.NewGuid().ToString() : propertyIdPrefix + " " + newPropertyValue.Id.Split(" ")[1];
                        newPropertyValue.Name = string.IsNullOrEmpty(propertyIdPrefix) ? newPropertyValue.Name : newPropertyValue.Id;
                        Properties.Add(newPropertyValue.Id.ToString(), newPropertyValue);
                        newProperty.Properties.Add(newPropertyValue.Id);
                    }
                }
            }

            if (parent != null)
            {
                parent.CompositePropertyChildren.Add(newProperty.Id);
            }

            CompositePropertyChildren.Add(newProperty.Id, newProperty);

            return newProperty;
        }

        /// <summary>
        /// Like GetNewCompositeProperty, but copies every child of the template and carries the
        /// prefix into each node's id and name.
        /// </summary>
        private CompositeProperty CreateCompositeProperty(CompositeProperty parent, string id, string propertyIdPrefix = "")
        {
            var oldProperty = CompositePropertyChildren.Values.FirstOrDefault(x => x.Id == id);
            var newProperty = (CompositeProperty)oldProperty.Clone();
            newProperty.CompositePropertyChildren.Clear();
            newProperty.Properties.Clear();
            // Prefixing keeps the whole old id and name, e.g. "P1" on id "row" gives "P1 row";
            // without a prefix id and name become two separate new Guids.
            newProperty.Id = string.IsNullOrEmpty(propertyIdPrefix) ? Guid.NewGuid().ToString() : propertyIdPrefix + " " + newProperty.Id;
            newProperty.Name = string.IsNullOrEmpty(propertyIdPrefix) ? Guid.NewGuid().ToString() : propertyIdPrefix + " " + newProperty.Name;
            // The foreach links each copied child into newProperty, so the condition fails after
            // one pass.
            while (oldProperty.CompositePropertyChildren.Count != 0 && oldProperty.Properties.Count == 0 && !newProperty.CompositePropertyChildren.Any())
            {
                foreach (var item in oldProperty.CompositePropertyChildren)
                {
                    CreateCompositeProperty(newProperty, item, propertyIdPrefix);
                }
            }

            if (oldProperty.Properties.Count > 0)
            {
                foreach (var item in oldProperty.Properties)
                {
                    Property p = null;
                    Properties.TryGetValue(item, out p);
                    if (p != null)
                    {
                        var newPropertyValue = (Property)p.Clone();
                        newPropertyValue.Id = string.IsNullOrEmpty(propertyIdPrefix) ? Guid.NewGuid().ToString() : propertyIdPrefix + " " + newPropertyValue.Id.Split(" ")[1];
                        newPropertyValue.Name = string.IsNullOrEmpty(propertyIdPrefix) ? newPropertyValue.Name : newPropertyValue.Id;
                        Properties.Add(newPropertyValue.Id.ToString(), newPropertyValue);
                        newProperty.Properties.Add(newPropertyValue.Id);
                    }
                }
            }

            if (parent != null)
            {
                parent.CompositePropertyChildren.Add(newProperty.Id);
            }

            CompositePropertyChildren.Add(newProperty.Id, newProperty);

            return newProperty;
        }

        /// <summary>
        /// Matches by property Name; unmatched names are skipped. Once the owning composite holds
        /// no leaves, RemoveParentObjects prunes upward from it.
        /// </summary>
        public void RemoveProperties(List<string> properties)
        {
            foreach (var property in properties)
            {
                var toDelete = Properties.Values.FirstOrDefault(x => x.Name == property);
                if (toDelete != null)
                {
                    var parent = CompositePropertyChildren.Values.FirstOrDefault(x => x.Properties.Contains(toDelete.Id));
                    parent.Properties.Remove(toDelete.Id);
                    Properties.Remove(toDelete.Id);

                    if (parent.Properties.Count == 0)
                    {
                        // remove object
                        RemoveParentObjects(parent.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Touches only the flat dictionary; composites listing these ids keep them.
        /// </summary>
        public void RemovePropertiesById(List<string> propertiesIds)
        {
            foreach (var id in propertiesIds)
            {
                if (Properties.ContainsKey(id))
                {
                    Properties.Remove(id);
                }
            }
        }

        /// <summary>
        /// Unlinks toDeleteId from the composite listing it. If that parent has no children left,
        /// its own leaves are dropped from Properties, the toDeleteId entry is removed from the
        /// dictionary, and the walk repeats with the parent's id.
        /// </summary>
        private void RemoveParentObjects(string toDeleteId)
        {
            var parent = CompositePropertyChildren.Values.FirstOrDefault(x => x.CompositePropertyChildren.Contains(toDeleteId));
            if (parent != null)
            {
                parent.CompositePropertyChildren.Remove(toDeleteId);
                if (parent.CompositePropertyChildren.Count == 0)
                {
                    foreach (var item in parent.Properties)
                    {
                        Properties.Remove(item);
                    }

                    CompositePropertyChildren.Remove(toDeleteId);
                    RemoveParentObjects(parent.Id);
                }
                else if (RootProperty.CompositePropertyChildren.Contains(parent.Id) && parent.CompositePropertyChildren.Count == 0)
                {
                    RootProperty.CompositePropertyChildren.Remove(parent.Id);
                }
            }
        }

        /// <summary>
        /// Replaces the composites named row with one copy of the first-ordered row per subwoofer
        /// unit at positionId. Rows are ordered by the first token of their first property id
        /// through HelperMethods.PadNumbers, so at least one row must exist, each with a property,
        /// and CabinetsData must hold positionId.
        /// </summary>
        public void AddCabinetsToSubsection(string subsection, string row, MeldavelPropertiesModel meldavelCabinetsData)
        {
            var subsectionProperty = CompositePropertyChildren.Values.FirstOrDefault(x => x.Name == subsection);
            var rows = CompositePropertyChildren.Values.Where(x => x.Name == row).AsEnumerable().OrderBy(x => HelperMethods.PadNumbers(x.Properties.First().Split(" ")[0])).ToList();
            string positionId = meldavelCabinetsData.PositionId;
            meldavelCabinetsData.CabinetsData.TryGetValue(positionId, out List<MeldavelSubwooferPropertiesSectionModel> subwoofer);
            string oldProperty = rows[0].Id;
            for(int i=0; i< subwoofer.Count; i++)
            {
                List<string> subsections = subsectionProperty.CompositePropertyChildren.ToList();
                var indexOfOldProperty = subsections.IndexOf(oldProperty);
                // Each copy, prefixed "positionId,unitId", goes directly after the template, so
                // units U1 then U2 end up ordered template, U2, U1.
                var newSection = GetNewCompositeProperty(null, oldProperty, positionId + "," + subwoofer[i].SubwooferUnitId);
                subsections.Insert(indexOfOldProperty + 1, newSection.Id);
                subsectionProperty.CompositePropertyChildren = subsections.ToHashSet();
            }

            // All original rows, template included, are unlinked and dropped with their leaves,
            // leaving only the copies.
            foreach (var item in rows)
            {
                subsectionProperty.CompositePropertyChildren.Remove(item.Id);
                foreach (var leafId in item.Properties)
                {
                    Properties.Remove(leafId);
                }

                CompositePropertyChildren.Remove(item.Id);
            }
        }

        /// <summary>
        /// Registers property in place of the entry keyed propertyId, then in the composite whose
        /// Name equals parentId swaps the old child id for the new one at the same position;
        /// property.Id must not already be a key.
        /// </summary>
        public void UpdateParent(string parentId, string propertyId, CompositeProperty property)
        {
            CompositePropertyChildren.Add(property.Id, property);
            CompositePropertyChildren.Remove(propertyId);

            var parent = CompositePropertyChildren.Values.FirstOrDefault(x => x.Name == parentId);
            var oldProperty = parent.CompositePropertyChildren.ToList();
            var indexOfOldProperty = oldProperty.IndexOf(propertyId);
            oldProperty.Insert(indexOfOldProperty, property.Id);
            oldProperty.Remove(propertyId);
            parent.CompositePropertyChildren = oldProperty.ToHashSet();
        }

        #endregion
    }
}
