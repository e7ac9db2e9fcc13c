using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    /// <summary>
    /// DTO for LoadArrys UCF response
    /// </summary>
    public class NewLoadArraysResponse
    {
        /// <summary>
        /// One output entry per loaded array. No default is set, so this stays null unless it is
        /// assigned.
        /// </summary>
        public List<NewLoadArraysAceOutput> NewLoadArraysAceOutput { get; set; }
    }
}
