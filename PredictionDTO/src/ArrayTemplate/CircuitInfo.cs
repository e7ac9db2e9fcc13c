/*
 * Groups cabinets into named circuits for one system group array. CircuitInfoDTO holds the array
 * id and a list of CircuitInfo that starts empty. Each CircuitInfo turns its integer cabinet
 * numbers into strings when it is built and keeps its circuit id in a private field read through
 * GetCircuitId.
 */
using System.Collections.Generic;
using System.Linq;

namespace PredictionDTO.ArrayTemplate
{
    public class CircuitInfo
    {
        public string CircuitName { get; set; }
        public List<string> CabinetNames { get; set; }
        /// <summary>
        /// Private field, so Newtonsoft.Json's default settings leave it out of the JSON; only
        /// GetCircuitId exposes it.
        /// </summary>
        private int CircuitId;

        public int GetCircuitId()
        {
            return CircuitId;
        }

        public CircuitInfo(int circuitId, string circuitName, List<int> cabinets) {
            CircuitId = circuitId;
            CircuitName = circuitName;
            // For example [3, 12] becomes ["3", "12"]; a null cabinets list throws here.
            CabinetNames = cabinets.Select(eachItem => eachItem.ToString()).ToList();
        }
    }

    public class CircuitInfoDTO
    {
        public string SystemGroupArrayId { get; set; }
        public List<CircuitInfo> CircuitGroups { get; set; }

        public CircuitInfoDTO(string systemGroupArrayId) {
            SystemGroupArrayId = systemGroupArrayId;
            CircuitGroups = new List<CircuitInfo>();
        }
    }
}
