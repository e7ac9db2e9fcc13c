/*
 * Gathers a product id and named JSON arrays for a caller. AddArrayProperty uses Dictionary.Add,
 * so adding a property id twice throws ArgumentException.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace MechEngLib
{
    public class PMDForCaller
    {
        public string id;
        public Dictionary<string, JArray> pmdt = new Dictionary<string, JArray>();
        public List<Tuple<float, float>> range_in_ground;

        public PMDForCaller(string productId)
        {
            this.id = productId;
        }

        public void AddArrayProperty(string propertyId, JArray propertyValue)
        {
            pmdt.Add(propertyId, propertyValue);
        }
    }
}
