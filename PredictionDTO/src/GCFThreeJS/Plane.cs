/*
 * Describes one plane of the geometry as it is read from and written to JSON: an id, four integer
 * flags, two integer direction fields, two optional distances, a venue drawing id, a 2D projection
 * code, a normal vector and corner data.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.GCFThreeJS
{
    public class Plane
    {
        // Plane Attributes
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("isAudience")]
        public int IsAudience { get; set; }

        [JsonProperty("isArchitectural")]
        public int IsArchitectural { get; set; }

        [JsonProperty("isMapped")]
        public int IsMapped { get; set; }

        [JsonProperty("isVirtual")]
        public int IsVirtual { get; set; }

        [JsonProperty("ui_norm_dir")]
        public int UI_Norm_dir { get; set; }

        [JsonProperty("ace_norm_dir")]
        public int ACE_Norm_Dir { get; set; }

        /// <summary>
        /// Nullable, so a missing or null JSON value stays null instead of becoming 0; the same
        /// holds for D below.
        /// </summary>
        [JsonProperty("d_map")]
        public double? D_Map { get; set; }

        [JsonProperty("d")]
        public double? D { get; set; }

        [JsonProperty("venueDrawingId")]
        public string VenueDrawingId { get; set; }

        [JsonProperty("proj2D")]
        public int Projection2D { get; set; }

        [JsonProperty("normal")]
        public List<double> Normal { get; set; } = new List<double>();

        /// <summary>
        /// The id lists, the loops list and the per-corner coordinate lists all start empty, so a
        /// plane built in code has usable lists before any of them are filled.
        /// </summary>
        [JsonProperty("corner_ids")]
        public List<long> Corner_Ids { get; set; } = new List<long>();

        [JsonProperty("triangulated_corner_ids")]
        public List<long> Triangulated_Corner_Ids { get; set; } = new List<long>();

        [JsonProperty("corners")]
        public List<List<double>> Corners { get; set; } = new List<List<double>>();

        [JsonProperty("loops")]
        public List<long> Loops { get; set; } = new List<long>();


    }

}
