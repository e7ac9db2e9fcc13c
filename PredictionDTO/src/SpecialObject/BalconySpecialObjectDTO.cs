using Newtonsoft.Json;
using PredictionDTO.Interfaces;
using System.Collections.Generic;
using Utilities;

namespace PredictionDTO.SpecialObject
{
    /// <summary>
    /// BalconySpecialObjectDTO.
    /// </summary>
    public class BalconySpecialObjectDTO : ISpecialObject
    {
        /// <summary>
        /// Gets or sets the value of Name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets FrontWidth.
        /// </summary>
        [JsonProperty("frontWidth")]
        public double FrontWidth { get; set; }

        /// <summary>
        /// Gets or sets Rear Width.
        /// </summary>
        [JsonProperty("rearWidth")]
        public double RearWidth { get; set; }

        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets GroupId.
        /// </summary>
        [JsonProperty("groupId")]
        public string GroupId { get; set; }

        /// <summary>
        /// Gets or sets PlaneIds.
        /// </summary>
        [JsonProperty("planeIds")]
        public List<string> PlaneIds { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets InitAngle.
        /// </summary>
        [JsonProperty("initAngle")]
        public double InitAngle { get; set; }

        /// <summary>
        /// Gets or sets InitX.
        /// </summary>
        [JsonProperty("initX")]
        public double InitX { get; set; }

        /// <summary>
        /// Gets or sets InitY.
        /// </summary>
        [JsonProperty("initY")]
        public double InitY { get; set; }

        /// <summary>
        /// Gets or sets InitZ.
        /// </summary>
        [JsonProperty("initZ")]
        public double InitZ { get; set; }

        /// <summary>
        /// Gets or sets SpecialObject2DData.
        /// </summary>
        [JsonProperty("specialObject2DData")]
        public Dictionary<string, SpecialObject2DData> SpecialObject2DData { get; set; } = new Dictionary<string, SpecialObject2DData>();

        /// <summary>
        /// Gets or sets Discretization.
        /// </summary>
        [JsonProperty("discretization")]
        public int Discretization { get; set; }

        /// <summary>
        /// Gets or sets RangeFinderX.
        /// </summary>
        [JsonProperty("rangeFinderX")]
        public float RangeFinderX { get; set; }

        /// <summary>
        /// Gets or sets RangeFinderZ.
        /// </summary>
        [JsonProperty("rangeFinderZ")]
        public float RangeFinderZ { get; set; }

        /// <summary>
        /// Gets or sets Edges.
        /// </summary>
        [JsonProperty("edges")]
        public Dictionary<string, SOCEdges> Edges { get; set; } = new Dictionary<string, SOCEdges>();

        /// <summary>
        /// Gets or sets hide/show soc.
        /// </summary>
        [JsonProperty("isHidden")]
        public ButtonState IsHidden { get; set; }

        /// <summary>
        /// Gets or sets IsCollapsed.
        /// </summary>
        [JsonProperty("isCollapsed")]
        public bool IsCollapsed { get; set; }

        /// <summary>
        /// Gets or sets SoPointsOrder.
        /// </summary>
        [JsonProperty("soPointsOrder")]
        public string[] SoPointsOrder { get; set; }

        /// <summary>
        /// Gets or sets LinkedSoIdsAndMirroredAxis.
        /// </summary>
        [JsonProperty("linkedSoIdsAndMirroredAxis")]
        public Dictionary<string, string> LinkedSoIdsAndMirroredAxis { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets IsLinked.
        /// </summary>
        [JsonProperty("isLinked")]
        public bool IsLinked { get; set; }

        /// <summary>
        /// Gets or sets ParentSoIdWhenLinked.
        /// </summary>
        [JsonProperty("parentSoIdWhenLinked")]
        public string ParentSoIdWhenLinked { get; set; }

        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns>Returns clone.</returns>
        public object Clone()
        {
            // Value-type fields are copied directly, and string references are shared, which is
            // fine because strings are immutable. SoPointsOrder is assigned by reference, so the
            // clone and the source point to the same array. Writing into one array's elements
            // shows up in the other.
            var clonedSoc = new BalconySpecialObjectDTO
            {
                Id = this.Id,
                Name = this.Name,
                FrontWidth = this.FrontWidth,
                RearWidth = this.RearWidth,
                GroupId = this.GroupId,
                InitAngle = this.InitAngle,
                InitX = this.InitX,
                InitY = this.InitY,
                InitZ = this.InitZ,
                Discretization = this.Discretization,
                RangeFinderX = this.RangeFinderX,
                RangeFinderZ = this.RangeFinderZ,
                IsHidden = this.IsHidden,
                IsCollapsed = this.IsCollapsed,
                SoPointsOrder = this.SoPointsOrder,
                IsLinked = this.IsLinked,
				ParentSoIdWhenLinked = this.ParentSoIdWhenLinked
			};

            // PlaneIds starts empty in the new instance, so the loop refills it. The clone gets
            // its own list, so adding or removing plane ids on either object does not affect the
            // other. A null PlaneIds on the source throws here.
            foreach (var planeId in this.PlaneIds)
            {
                clonedSoc.PlaneIds.Add(planeId);
            }

            // Each 2D profile entry is cloned, so editing depth, height, distance or angle on the
            // copy leaves the source unchanged. Keys come from a dictionary and are unique, so Add
            // cannot hit a duplicate. A null value in the source throws here.
            foreach (var data in this.SpecialObject2DData)
            {
                clonedSoc.SpecialObject2DData.Add(data.Key, (SpecialObject2DData)data.Value.Clone());
            }

            // Each edge is cloned through SOCEdges.Clone, which copies its point and plane lists.
            // The copy can therefore be remapped without changing the source's edges.
            foreach (var edge in this.Edges)
            {
                clonedSoc.Edges.Add(edge.Key, (SOCEdges)edge.Value.Clone());
            }

            // Keys and values are strings, so copying the pairs into a new dictionary is enough to
            // make the link table independent of the source.
            foreach (var item in this.LinkedSoIdsAndMirroredAxis)
            {
                clonedSoc.LinkedSoIdsAndMirroredAxis.Add(item.Key, item.Value);
            }

            return clonedSoc;
        }
    }

}
