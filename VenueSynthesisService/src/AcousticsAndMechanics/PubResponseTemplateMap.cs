/*
 * Keeps a process-wide registry of publish templates. Entries are keyed first by an info object's
 * Id and Path joined into one string, then by a format control value. Registration marks each
 * template as a publish command and stores or replaces it, and removal prunes empty inner maps.
 * Lookups work either by the joined key, returning the whole format map, or by info plus format,
 * returning a single template.
 */
using Utilities;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public static class PubResponseTemplateMap
    {
        private static Dictionary<string, Dictionary<Utilities._FormatControl, PredictionDTO.CAS.LACPanelSubPubResponseInfo>> _pubTemplates = new();

        /// <summary>
        /// Plain concatenation with no separator: Id "12" and Path "/gain" give "12/gain".
        /// </summary>
        private static string getMainDictKey(PredictionDTO.CAS.IdInfo idInfo) => idInfo.Id + idInfo.Path;

        public static bool HasSubscribers()
        {
            return _pubTemplates.Count > 0;
        }

        public static bool Remove(PredictionDTO.CAS.IdInfo idInfo, Utilities._FormatControl formatControl)
        {
            var key = getMainDictKey(idInfo);
            if (_pubTemplates.ContainsKey(key) && _pubTemplates[key].ContainsKey(formatControl))
            {
                _pubTemplates[key].Remove(formatControl);
                // Removing the emptied inner map means HasSubscribers counts only keys that still
                // hold at least one template.
                if (_pubTemplates[key].Count == 0)
                {
                    _pubTemplates.Remove(key);
                }
                return true;
            }
            return false;
        }

        public static void RegisterForPublish(PredictionDTO.CAS.IdInfo idInfo, in PredictionDTO.CAS.LACPanelSubPubResponseInfo template)
        {
            var key = getMainDictKey(idInfo);
            // The template's format string becomes the inner key, so a later registration with the
            // same info and format replaces the earlier template.
            var formatControl = Utilities.InMemoryEnumDescriptor.GetFormatEnum(template.format);
            template.Command = "PARAM_PUBLISH";
            if (_pubTemplates.ContainsKey(key))
            {
                if (_pubTemplates[key].ContainsKey(formatControl))
                    _pubTemplates[key][formatControl] = template;
                else
                    _pubTemplates[key].Add(formatControl, template);
            }
            else
            {
                var newDict = new Dictionary<Utilities._FormatControl, PredictionDTO.CAS.LACPanelSubPubResponseInfo>();
                newDict.Add(formatControl, template);
                _pubTemplates.Add(key, newDict);
            }
        }

        /// <summary>
        /// Expects the already-joined Id plus Path key, as built by getMainDictKey.
        /// </summary>
        public static bool TryGetValue(string paramKey, out Dictionary<Utilities._FormatControl, PredictionDTO.CAS.LACPanelSubPubResponseInfo>? formatMap)
        {
            return _pubTemplates.TryGetValue(paramKey, out formatMap);
        }

        public static void Clear()
        {
            _pubTemplates.Clear();
        }

        public static bool TryGetValue(PredictionDTO.CAS.IdInfo idInfo, Utilities._FormatControl format, out PredictionDTO.CAS.LACPanelSubPubResponseInfo? subPubResponseInfo)
        {
            var formatMap = default(Dictionary<Utilities._FormatControl, PredictionDTO.CAS.LACPanelSubPubResponseInfo>?);
            if (_pubTemplates.TryGetValue(getMainDictKey(idInfo), out formatMap))
            {
                return formatMap.TryGetValue(format, out subPubResponseInfo);
            }
            else
            {
                subPubResponseInfo = default;
                return false;
            }
        }
    }
}
