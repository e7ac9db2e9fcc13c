/*
 * Request body holding a list of system group array identifiers.
 */
using System.Collections.Generic;

namespace PredictionAPIHandler.Handlers
{
    public class AddArrayRequest
    {
        public List<string> SystemGroupArrayIds { get; set; }
    }
}
