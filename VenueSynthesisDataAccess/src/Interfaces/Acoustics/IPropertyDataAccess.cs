/*
 * Declares updating an asset's properties from string dictionaries and mapping an integer plane
 * type to a string.
 */
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface IPropertyDataAccess
    {

        /// <summary>
        /// Changed properties and a second property map are passed separately.
        /// </summary>
        void UpdateProperties(
            string assetId,
            Dictionary<string, string> updatedProperties,
            Dictionary<string, string> dictionaryProperties);

        string GetPlaneType(int type);
    }
}
