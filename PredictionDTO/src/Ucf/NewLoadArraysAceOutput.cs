/*
 * Output for one array in the newer format: an id, the mean position, boundary coordinates split
 * into x, y and z lists, and per-unit results under "units_ace". The mean fields are non-nullable
 * doubles, so absent values read as 0, and Clone relies on MemberwiseClone for a field-by-field
 * copy.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    public class NewLoadArraysAceOutput : ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        public double MeanPosX { get; set; }
        public double MeanPosy { get; set; }
        public double MeanPosZ { get; set; }
        public List<double> Boundary3Dxx { get; set; } = new List<double>();
        public List<double> Boundary3Dyy { get; set; } = new List<double>();
        public List<double> Boundary3Dzz { get; set; } = new List<double>();
        [JsonProperty("units_ace")]
        public List<NewUnitsAceOutput> UnitsAce { get; set; } = new List<NewUnitsAceOutput>();
        public object Clone()
        {
            var clone = (NewLoadArraysAceOutput)MemberwiseClone();
            return clone;
        }
    }
}
