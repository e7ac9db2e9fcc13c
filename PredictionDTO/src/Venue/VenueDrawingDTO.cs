/*
 * Venue drawing settings for JSON exchange, plus two small holders, NonCoPlanerData and
 * TreeViewItem. VenueDrawingDTO's Clone copies each member into a new object, and TreeViewItem's
 * Clone builds a fresh item from its id and type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Utilities;

namespace PredictionDTO.Venue
{
	public class VenueDrawingDTO : ICloneable
	{
	    [JsonProperty("venueDrawingId")]
		public string VenueDrawingId { get; set; }
	    [JsonProperty("canvasHeight")]
		public float CanvasHeight { get; set; }
	    [JsonProperty("canvasWidth")]
		public float CanvasWidth { get; set; }
	    [JsonProperty("distance")]
		public double Distance { get; set; }
	    [JsonProperty("fileName")]
		public string FileName { get; set; }
	    [JsonProperty("imageContent")]
		public string ImageContent { get; set; }
	    [JsonProperty("imageScale")]
		public float ImageScale { get; set; }
	    [JsonProperty("imageHeight")]
		public float ImageHeight { get; set; }
	    [JsonProperty("imageWidth")]
		public float ImageWidth { get; set; }
	    [JsonProperty("imageOpacity")]
		public int ImageOpacity { get; set; }
	    [JsonProperty("imageInvertColors")]
		public bool ImageInvertColors { get; set; }
	    [JsonProperty("isMirror")]
		public bool IsMirror { get; set; }
	    [JsonProperty("marker")]
		public CoordinateDTO Marker { get; set; }
	    [JsonProperty("rotation")]
		public int Rotation { get; set; }
	    [JsonProperty("ruler")]
		public RulerDTO Ruler { get; set; }

        [JsonProperty("planeIDs")]
		public List<string> PlaneIDs { get; set; } = new List<string>();


        /// <summary>
        /// Numbers, flags and strings behave as independent copies, but Marker, Ruler and PlaneIDs
        /// are assigned rather than duplicated, so the clone and the source share them: adding a
        /// plane id to one list shows in the other, and moving the marker of one moves both.
        /// </summary>
        public object Clone()
        {
            var cloned = new VenueDrawingDTO
            {
                VenueDrawingId = VenueDrawingId,
                CanvasHeight = CanvasHeight,
                CanvasWidth = CanvasWidth,
                Distance = Distance,
                FileName = FileName,
                ImageContent = ImageContent,
                ImageScale = ImageScale,
                ImageHeight = ImageHeight,
                ImageWidth = ImageWidth,
                ImageOpacity = ImageOpacity,
                ImageInvertColors = ImageInvertColors,
                IsMirror = IsMirror,
                Marker = Marker,
                Rotation = Rotation,
                Ruler = Ruler,
                PlaneIDs = PlaneIDs
            };
            return cloned;
        }
    }

    /// <summary>
    /// Plain holder with no behavior; the two reference members start null and HasOnlyLoops starts
    /// false.
    /// </summary>
    public class NonCoPlanerData
    {
        public GCFThreeJS.ThreeJs ThreeJs { get; set; }
        public Dictionary<string, List<string>> DegeneratedPlaneIdsAndTriangles { get; set; }
        public bool HasOnlyLoops { get; set; }
    }

    public class TreeViewItem : ICloneable
    {
        public string ItemId { get; set; }
        public TagCategory ItemType { get; set; }
        public TreeViewItem(string itemId, TagCategory itemType)
        {
            ItemId = itemId;
            ItemType = itemType;
        }
        /// <summary>
        /// The clone gets a new item with the same ItemId and ItemType; reassigning either property
        /// on one item afterwards does not affect the other.
        /// </summary>
        public object Clone()
        {
            return new TreeViewItem(ItemId, ItemType);
        }
    }
}
