/*
 * Carries property updates: one asset id with a string-to-string property map, and a batch of such
 * entries under one request id.
 */
using System.Collections.Generic;

namespace PredictionDTO
{
	public sealed class PropertySetRequestModel
	{
        public string AssetId { get; set; }
        public Dictionary<string, string> Properties { get; set; }
	    
    }
	public sealed class PropertiesSetRequestModels
	{
	    public List<PropertySetRequestModel> AssetProperties { get; set; }
        public string RequestId { get; set; }
	    
    }
}
