/*
 * Maps a plane record to and from JSON through Newtonsoft attributes: ids, flags held as integers,
 * a normal, distances, corner ids and coordinates. A second class holds a plane's colour and
 * drawing layer.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MechEngLib
{
    public class Plane_Solrozo
    {
        /// <summary>
        /// loops has no initializer, so it stays null when the JSON lacks it, while the list
        /// properties below start empty.
        /// </summary>
        [JsonProperty("loops")]
        public List<long> loops;
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("isAudience")]
        public int IsAudience { get; set; }
        [JsonProperty("isMapped")]
        public int IsMapped { get; set; }
        [JsonProperty("isVirtual")]
        public int IsVirtual { get; set; }
        [JsonProperty("ui_norm_dir")]
        public int UI_Norm_dir { get; set; }
        [JsonProperty("ace_norm_dir")]
        public int ACE_Norm_Dir { get; set; }
        [JsonProperty("normal")]
        public List<double> Normal { get; set; } = new List<double>();
        [JsonProperty("d_map")]
        public double? D_Map { get; set; } = null;
        [JsonProperty("d")]
        public double? D { get; set; } = null;
        [JsonProperty("corner_ids")]
        public List<long> Corner_Ids { get; set; } = new List<long>();
        [JsonProperty("triangulated_corner_ids")]
        public List<long> Triangulated_Corner_Ids { get; set; } = new List<long>();
        [JsonProperty("corners")]
        public List<List<double>> Corners { get; set; } = new List<List<double>>();
        [JsonProperty("venueDrawingId")]
        public string VenueDrawingId { get; set; } = null;
    }

    public class Plane_Data
    {
        public enum PLANECOLOR { BLACK = 1, GREY}

        public MechEngLib.PLANECOLOR Color;
        public string LayerName;
        public int LayerHandle;

        public Plane_Data() { }

    }

}
