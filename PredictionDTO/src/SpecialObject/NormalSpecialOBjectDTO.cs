using Newtonsoft.Json;
using PredictionDTO.Interfaces;
using System.Collections.Generic;
using Utilities;

namespace PredictionDTO.SpecialObject
{
    /// <summary>
    /// NormalSpecialObjectDTO.
    /// </summary>
    public class NormalSpecialObjectDTO : ISpecialObject
    {
        /// <summary>
        /// Gets or sets the value of Name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Width.
        /// </summary>
        [JsonProperty("width")]
        public double Width { get; set; }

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
            // This copies the same fields as the balcony clone, with Width in place of FrontWidth
            // and RearWidth. SoPointsOrder is shared by reference here as well, not copied.
            var clonedSoc = new NormalSpecialObjectDTO
            {
                Id = this.Id,
                Name = this.Name,
                Width = this.Width,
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

            // Refills the empty default list so that the clone's plane ids are independent of the
            // source's. A null source list throws.
            foreach (var planeId in this.PlaneIds)
            {
                clonedSoc.PlaneIds.Add(planeId);
            }

            // Each 2D profile entry is cloned, so later edits to the copy do not reach the source.
            // Source keys are unique, so Add does not throw on duplicates.
            foreach (var data in this.SpecialObject2DData)
            {
                clonedSoc.SpecialObject2DData.Add(data.Key, (SpecialObject2DData)data.Value.Clone());
            }

            // Each edge is cloned so that the copy's point and plane lists are separate from the
            // source's.
            foreach (var edge in this.Edges)
            {
                clonedSoc.Edges.Add(edge.Key, (SOCEdges)edge.Value.Clone());
            }

            // The string pairs go into the clone's own dictionary, so linking or unlinking on one
            // object does not change the other.
            foreach (var item in this.LinkedSoIdsAndMirroredAxis)
            {
                clonedSoc.LinkedSoIdsAndMirroredAxis.Add(item.Key, item.Value);
            }

            return clonedSoc;
        }
    }

}
