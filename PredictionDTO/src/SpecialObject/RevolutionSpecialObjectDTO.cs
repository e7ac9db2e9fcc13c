using Newtonsoft.Json;
using PredictionDTO.Interfaces;
using System.Collections.Generic;
using Utilities;

namespace PredictionDTO.SpecialObject
{
    /// <summary>
    /// RevolutionSpecialObject.
    /// </summary> 
    public class RevolutionSpecialObjectDTO : ISpecialObject
    {
        /// <summary>
        /// Gets or sets the value of Name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Angle.
        /// </summary>
        [JsonProperty("angle")]
        public double Angle { get; set; }

        /// <summary>
        /// Gets or sets IsRevolution.
        /// </summary>
        [JsonProperty("isRevolution")]
        public bool IsRevolution { get; set; }

        /// <summary>
        /// Gets or sets PerpendicularLength.
        /// </summary>
        [JsonProperty("perpendicularLength")]
        public double PerpendicularLength { get; set; }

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
            // Besides the fields common to all special objects, this also copies the
            // revolution-only Angle, IsRevolution and PerpendicularLength. SoPointsOrder stays
            // shared by reference with the source.
            var clonedSoc = new RevolutionSpecialObjectDTO
            {
                Id = this.Id,
                Name = this.Name,
                GroupId = this.GroupId,
                InitAngle = this.InitAngle,
                InitX = this.InitX,
                InitY = this.InitY,
                InitZ = this.InitZ,
                IsRevolution = this.IsRevolution,
                PerpendicularLength = this.PerpendicularLength,
                Discretization = this.Discretization,
                RangeFinderX = this.RangeFinderX,
                RangeFinderZ = this.RangeFinderZ,
                Angle = this.Angle,
                IsHidden = this.IsHidden,
                IsCollapsed = this.IsCollapsed,
                SoPointsOrder = this.SoPointsOrder,
                IsLinked = this.IsLinked,
				ParentSoIdWhenLinked = this.ParentSoIdWhenLinked
			};

            // Builds a separate plane id list for the clone. A null source list throws.
            foreach (var planeId in this.PlaneIds)
            {
                clonedSoc.PlaneIds.Add(planeId);
            }

            // Each 2D profile entry is cloned, so profile edits on the copy stay local to it.
            foreach (var data in this.SpecialObject2DData)
            {
                clonedSoc.SpecialObject2DData.Add(data.Key, (SpecialObject2DData)data.Value.Clone());
            }

            // Each edge is cloned, giving the copy its own point and plane lists.
            foreach (var edge in this.Edges)
            {
                clonedSoc.Edges.Add(edge.Key, (SOCEdges)edge.Value.Clone());
            }

            // The link pairs are strings, so copying them into a new dictionary makes the clone's
            // links independent.
            foreach (var item in this.LinkedSoIdsAndMirroredAxis)
            {
                clonedSoc.LinkedSoIdsAndMirroredAxis.Add(item.Key, item.Value);
            }

            return clonedSoc;
        }
    }
}
