/*
 * Holds the frame catalogue read from JSON: each suspension type maps to an ArrayFrames set, which
 * has the frames plus a default frame, and each frame has option properties keyed by
 * ArrayFrameOptionType, each with a default choice and a list of choices. ArrayFrameSuspensionBase
 * answers queries over that catalogue. Its lookups check ContainsKey first and fall back to an
 * empty string, an empty list or null, so an unknown suspension type or option never makes a
 * dictionary indexer throw. GetArrayFramesName, GetArrayFramesID and GetArrayFrame all go through
 * GetArrayFrames, so they see frames in the Frames dictionary's enumeration order.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Utilities;

namespace PredictionSystems
{
    public class ArrayFrame
    {
        public string ArrayFrameID { get; set; }
        public string ArrayFrameName { get; set; }
        public bool RC500Compatible { get; set; }
        public int ExtBarCount { get; set; }
        public int? FrameBarCount { get; set; }

        /// <summary>
        /// A missing key means the frame does not offer that option; HasBottomFrame,
        /// HasExtensionBar and the property getters of ArrayFrameSuspensionBase read this map.
        /// </summary>
        public IDictionary<ArrayFrameOptionType, ArrayFrameOptionProperty> ArrayFrameOptionProperties { get; set; } = new Dictionary<ArrayFrameOptionType, ArrayFrameOptionProperty>();
    }

    public class ArrayFrameOptionProperty
    {
        /// <summary>
        /// StringEnumConverter makes the option type appear in JSON as its enum name rather than
        /// its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ArrayFrameOptionType ArrayFrameOption { get; set; }
        public string DefaultOption { get; set; }
        public List<string> Options { get; set; } = new List<string>();
    }

    public class ArrayFrames
    {
        /// <summary>
        /// Key holds the default frame's name and Value its ID, as GetDefaultArrayFrameName and
        /// GetDefaultArrayFrameID read them; GetDefaultArrayFrame also uses Key to index Frames.
        /// </summary>
        public KeyValuePair<string, string> DefaultFrame { get; set; }

        public Dictionary<string, ArrayFrame> Frames { get; set; } = new Dictionary<string, ArrayFrame>();
    }

    public class ArrayFrameSuspensionBase
    {
        /// <summary>
        /// Names the suspension type GetDefaultArrayFrame reads from; if it is not a key of
        /// ArraySuspensions, that method returns null.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ArrayFrameSuspensionType DefaultSuspensionType { get; set; }

        public Dictionary<ArrayFrameSuspensionType, ArrayFrames> ArraySuspensions { get; set; } = new Dictionary<ArrayFrameSuspensionType, ArrayFrames>();

        public string GetDefaultArrayFrameID(ArrayFrameSuspensionType arrayFrameSuspensionType)
        {
            if (ArraySuspensions.ContainsKey(arrayFrameSuspensionType))
            {
                return ArraySuspensions[arrayFrameSuspensionType].DefaultFrame.Value;
            }

            return string.Empty;
        }

        public string GetDefaultArrayFrameName(ArrayFrameSuspensionType arrayFrameSuspensionType)
        {
            if (ArraySuspensions.ContainsKey(arrayFrameSuspensionType))
            {
                return ArraySuspensions[arrayFrameSuspensionType].DefaultFrame.Key;
            }

            return string.Empty;
        }

        public List<ArrayFrame> GetArrayFrames(ArrayFrameSuspensionType arrayFrameSuspensionType)
        {
            if (ArraySuspensions.ContainsKey(arrayFrameSuspensionType))
            {
                // The values are copied into a new list, so adding to or removing from the result
                // leaves the catalogue unchanged, though the ArrayFrame objects themselves are
                // shared.
                return ArraySuspensions[arrayFrameSuspensionType].Frames.Values.ToList();
            }

            return new List<ArrayFrame>();
        }

        public ArrayFrame GetArrayFrame(ArrayFrameSuspensionType arrayFrameSuspensionType, string frameName)
        {
            List<ArrayFrame> arrayFrames = GetArrayFrames(arrayFrameSuspensionType);
            // Matching is exact and case-sensitive on the name; Find returns null when no frame
            // matches or the suspension type is unknown, because the list is then empty.
            return arrayFrames.Find(x => x.ArrayFrameName.Equals(frameName));
        }
        public ArrayFrame GetDefaultArrayFrame()
        {
            if (ArraySuspensions.ContainsKey(DefaultSuspensionType))
            {
                var arrayFrames = ArraySuspensions[DefaultSuspensionType];
                // Both levels must exist: a missing suspension type, or a default key absent from
                // Frames, gives null rather than an exception.
                if (arrayFrames.Frames.ContainsKey(arrayFrames.DefaultFrame.Key))
                {
                    return arrayFrames.Frames[arrayFrames.DefaultFrame.Key];
                }
            }

            return null;
        }
        public List<string> GetArrayFramesName(ArrayFrameSuspensionType arrayFrameSuspensionType)
        {
            List<string> arrayFramesName = new List<string>();
            List<ArrayFrame> arrayFrames = GetArrayFrames(arrayFrameSuspensionType);
            foreach (var item in arrayFrames)
            {
                arrayFramesName.Add(item.ArrayFrameName);
            }

            return arrayFramesName;
        }

        public List<string> GetArrayFramesID(ArrayFrameSuspensionType arrayFrameSuspensionType)
        {
            List<string> arrayFramesID = new List<string>();
            List<ArrayFrame> arrayFrames = GetArrayFrames(arrayFrameSuspensionType);
            foreach (var item in arrayFrames)
            {
                arrayFramesID.Add(item.ArrayFrameID);
            }

            return arrayFramesID;
        }

        public List<string> GetAllArrayFrameIDs()
        {
            List<string> arrayframeIDs = new List<string>();
            // IDs from every suspension type are concatenated in dictionary order; an ID listed
            // under two suspension types appears twice.
            foreach (var frame in ArraySuspensions)
            {
                arrayframeIDs.AddRange(GetArrayFramesID(frame.Key));
            }

            return arrayframeIDs;
        }

        public bool HasBottomFrame(ArrayFrame arrayFrame)
        {
            bool hasBottomFrame = false;
            if (arrayFrame != null && arrayFrame.ArrayFrameOptionProperties.ContainsKey(ArrayFrameOptionType.BottomFrameType))
            {
                var prop = arrayFrame.ArrayFrameOptionProperties[ArrayFrameOptionType.BottomFrameType];
                // The default option is compared as text with the description of
                // ArrayFrameType.NoFrame; any other default text counts as a bottom frame, whether
                // or not it appears in Options.
                if (!prop.DefaultOption.Equals(EnumHelper.GetEnumDescription(ArrayFrameType.NoFrame)))
                {
                    hasBottomFrame = true;
                }
            }

            return hasBottomFrame;
        }

        public bool HasExtensionBar(ArrayFrame arrayFrame)
        {
            bool hasExtensionBar = false;
            if (arrayFrame != null)
            {
                // The presence of either key is enough; the option values themselves are not
                // inspected.
                if (arrayFrame.ArrayFrameOptionProperties.ContainsKey(ArrayFrameOptionType.ExtensionBarPosition) || arrayFrame.ArrayFrameOptionProperties.ContainsKey(ArrayFrameOptionType.ExtensionBarLocation))
                {
                    hasExtensionBar = true;
                }
            }

            return hasExtensionBar;
        }

        public string GetArrayFramePropertyDefault(ArrayFrame arrayFrame, ArrayFrameOptionType arrayFrameProperty)
        {
            string prop = string.Empty;
            if (arrayFrame != null && arrayFrame.ArrayFrameOptionProperties.ContainsKey(arrayFrameProperty))
            {
                prop = arrayFrame.ArrayFrameOptionProperties[arrayFrameProperty].DefaultOption;
            }

            return prop;
        }

        public List<string> GetArrayFramePropertyOptions(ArrayFrame arrayFrame, ArrayFrameOptionType arrayFrameOption)
        {
            var options = new List<string>();
            if (arrayFrame != null && arrayFrame.ArrayFrameOptionProperties.ContainsKey(arrayFrameOption))
            {
                // Returns the frame's own Options list rather than a copy, so changes made by the
                // caller show up in the frame.
                options = arrayFrame.ArrayFrameOptionProperties[arrayFrameOption].Options;
            }

            return options;
        }

        public bool IsRC500Compatible(ArrayFrame arrayFrame)
        {
            return arrayFrame.RC500Compatible;
        }
    }
}
