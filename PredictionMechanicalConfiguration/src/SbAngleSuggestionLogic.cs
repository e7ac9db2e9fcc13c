using System;
using System.Linq;
using Utilities;
using EnumHelper = Utilities.EnumHelper;
using PredictionSystems;

namespace PredictionMechanicalConfiguration
{
    /// <summary>
    /// To do Angle Suggestion from Mechanical when arrayFrame is "48 degree spread End Fire" 
    /// and arrayFrameSuspensionType is  "Aux Pole with Down Tilt",
    /// else, use Default angle settings from Model.Rigging
    /// </summary>
    public static class SbAngleSuggestionLogic
    {
        /// <summary>
        /// default for int is 0, so every case that does not match the end-fire rule returns an
        /// angle label of 0.
        /// </summary>
        private const int DefaultAngleLabel = default;

        public static int GetAngleLabelForAddSystemGroup(string arrayFrameType, ArrayFrameSuspensionType suspensionType)
        {
            int angleLabel = DefaultAngleLabel;

            if (suspensionType == ArrayFrameSuspensionType.AuxPoleWithDownTilt
                || suspensionType == ArrayFrameSuspensionType.AuxPoleUpTilt)
            {
                // Contains rather than equality, so any frame type string that includes the
                // end-fire description matches; a null arrayFrameType throws here.
                if (arrayFrameType.Contains(EnumHelper.GetEnumDescription(ArrayFrameType.EndFire48Degrees)))
                {
                    // 999 is the label that marks the end-fire case on an aux pole; callers
                    // compare against this value, so changing it changes that check too.
                    angleLabel = LoudSpeakerConstants.SB_AngleLabelForMESuggestion;
                }
            }

            return angleLabel;
        }

        /// <summary>
        /// This function should be used after the UI has responded to the user's settings.
        /// Returns false when, no angle suggestion available.
        /// </summary>
        /// <param name="propertyKey"></param>
        /// <param name="suspensionType"></param>
        /// <param name="arrayFrameType"></param>
        /// <returns></returns>
        public static bool IsAngleSuggestionNeededFromME(string propertyKey, ArrayFrameSuspensionType suspensionType, string arrayFrameType)
        {
            bool needsAngleSuggestion = false;

            if (suspensionType == ArrayFrameSuspensionType.AuxPoleWithDownTilt 
                || suspensionType == ArrayFrameSuspensionType.AuxPoleUpTilt)
            {
                // A null or empty key never asks for a suggestion, even for an end-fire aux pole
                // setup.
                if (arrayFrameType.Contains(EnumHelper.GetEnumDescription(ArrayFrameType.EndFire48Degrees)) && !string.IsNullOrEmpty(propertyKey))
                {
                    // Keys with these prefixes carry extra text before the property name; only the
                    // part after the last space is matched against the exclusion list.
                    if (propertyKey.StartsWith("acousticunit_") || propertyKey.StartsWith("a_"))
                    {
                        var propertyKeyArray = propertyKey.Split(' ');
                        // Split always returns at least one element, so LastOrDefault never yields
                        // null here; a key without spaces stays unchanged.
                        propertyKey = propertyKeyArray.LastOrDefault();
                    }

                    // Matching is case-sensitive and exact, so "speakerAngle" would still count as
                    // needing a suggestion.
                    if (!PropertiesDonotNeedMeAngleSuggestion.Contains(propertyKey))
                    {
                        needsAngleSuggestion = true;
                    }
                }
            }

            return needsAngleSuggestion;
        }

        /// <summary>
        /// This function should be used before the UI when sets the initial state with current selection.
        /// </summary>
        /// <param name="suspensionType"></param>
        /// <param name="arrayFrameType"></param>
        /// <returns></returns>
        public static bool IsAngleSuggestionNeededFromME(ArrayFrameSuspensionType suspensionType, string arrayFrameType)
        {
            bool needsAngleSuggestion = false;

            // Same rule as the keyed overload but with no property filter, so it returns true for
            // every end-fire aux pole setup.
            if (suspensionType == ArrayFrameSuspensionType.AuxPoleWithDownTilt
                || suspensionType == ArrayFrameSuspensionType.AuxPoleUpTilt)
            {
                if (arrayFrameType.Contains(EnumHelper.GetEnumDescription(ArrayFrameType.EndFire48Degrees)))
                {
                    needsAngleSuggestion = true;
                }
            }

            return needsAngleSuggestion;
        }

        /// <summary>
        /// Editing an angle directly must not trigger a new suggestion from the engine, which would
        /// overwrite the value the user just set.
        /// </summary>
        private static string[] PropertiesDonotNeedMeAngleSuggestion = new string[] { "arrayFrameAngle", "SpeakerAngle", "vAngle" };
    }
}
