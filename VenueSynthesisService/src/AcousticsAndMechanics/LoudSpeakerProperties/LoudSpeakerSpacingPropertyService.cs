/*
 * Positions a system group's loudspeaker arrays side by side around the group's centre and then
 * saves them. UpdateLoudspeakerPositions reloads the arrays into systemGroup.LoudSpeakerDTO. It
 * then picks one of four handlers by spacing method and by whether the array count is even or odd.
 * Each handler writes X values into that shared list in place, working outward from the middle:
 * the lower half runs from the centre down to index 0 and the upper half from the centre up to the
 * last index. Every array after the first on each side is placed from its already placed inner
 * neighbour. Only after all X values are set is each array saved, through a top-position or
 * bottom-position update that the loudspeaker rule chooses.
 */
using PredictionDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Venue;
using PredictionSnapshots.Interfaces;
using PredictionSystems;
using PredictionVersionManager;
using Utilities;
using VenueSynthesisService.Interfaces;
using VenueSynthesisDataAccess;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Common;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudSpeakerProperties
{
    /// <summary>
    /// Holds no state of its own beyond two injected dependencies; all per-call data lives in the
    /// SystemGroupDTO passed in, whose LoudSpeakerDTO list is replaced and then changed in place.
    /// </summary>
    public class LoudSpeakerSpacingPropertyService : ILoudSpeakerSpacingPropertyService
    {
        /// <summary>
        /// Maps the group's configuration to the flag that picks whether arrays are saved by top or
        /// bottom position.
        /// </summary>
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        /// <summary>
        /// Loads a group's arrays before positioning and saves each array afterwards.
        /// </summary>
        private readonly ILoudspeakerPositionDataAccess _loudSpeakerPositionDataAccess;
       
        public LoudSpeakerSpacingPropertyService(ILoudSpeakerRule loudSpeakerRule,ILoudspeakerPositionDataAccess loudSpeakerPositionDataAccess)
        {
            _loudSpeakerRule = loudSpeakerRule;
            _loudSpeakerPositionDataAccess = loudSpeakerPositionDataAccess;
           
        }
        /// <summary>
        /// This method calculates and update loudspeaker positions (left to center to right)
        /// </summary>
        /// <param name="systemGroup"></param>
        public void UpdateLoudspeakerPositions(SystemGroupDTO systemGroup)
        {

            //Get list of loudspeaker related to systemgroupId
            systemGroup.LoudSpeakerDTO = _loudSpeakerPositionDataAccess.GetSystemGroupArraysInReverseOrder(systemGroup);
            // Only the exact string "Edge to Edge" selects the edge-to-edge handlers; any other
            // SpacingMethod, including null, is treated as centre to centre.
            int loudSpeakerArraysCount = systemGroup.LoudSpeakerDTO.Count;
            //For every loudspeaker update the TopX and BottomX (Left to Center to Right)
            if (systemGroup.SpacingMethod == "Edge to Edge")
            {
                // With an odd count one array sits on the centre; with an even count the two
                // innermost arrays straddle it. An empty list counts as even and reaches a handler
                // whose loops do nothing.
                if (loudSpeakerArraysCount % 2 == 0)
                {
                    HandleEvenArraysPositionUpdateOnSpacingMethodEdgeToEdge(systemGroup);
                }
                else
                {
                    HandleOddArraysPositionUpdateOnSpacingMethodEdgeToEdge(systemGroup);
                }
            }
            else
            {
                if (loudSpeakerArraysCount % 2 == 0)
                {
                    HandleEvenArraysPositionUpdateOnSpacingMethodCenterToCenter(systemGroup);
                }
                else
                {
                    HandleOddArraysPositionUpdateOnSpacingMethodCenterToCenter(systemGroup);
                }
            }
            // The configuration text is turned into a Configuration value by its description, and
            // the rule reduces it to one flag used for every array in the group.
            bool UseTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration));
            // Saving starts only after the chosen handler has finished, so each array is written
            // with its final X values.
            foreach (var loudSpeakerSystemGroupArray in systemGroup.LoudSpeakerDTO)
            {
                //Update the data in DB
                UpdateLoadArraysPosition(loudSpeakerSystemGroupArray, UseTopPosition);
            }
        }
        /// <summary>
        /// This method handles the position update for Edge to Edge for even array.
        /// </summary>
        /// <param name="systemGroup"></param>
        public void HandleEvenArraysPositionUpdateOnSpacingMethodEdgeToEdge(SystemGroupDTO systemGroup)
        {
            // Edge to edge, even count: no array sits on the centre, and the gap between facing
            // edges equals LoudSpeakerSpacing, so each array's centre also moves by half its own
            // width. The method is public but expects systemGroup.LoudSpeakerDTO to be loaded
            // already. Example with centre BottomX 0, spacing 2 and four arrays each 4 wide: index
            // 1 gets 0 - 1 - 2 = -3, index 0 gets -3 - 2 - 2 - 2 = -9, index 2 gets 3 and index 3
            // gets 9, leaving a gap of 2 between each pair of facing edges.
            var loudSpeakerDTOList = systemGroup.LoudSpeakerDTO;
            int count = systemGroup.LoudSpeakerDTO.Count;
            // i marks the first pass of each loop, the array next to the centre, which is placed
            // from the centre rather than from a neighbour; it is reset to 0 before the second
            // loop.
            int i = 0;
            // Lower half, walked from the innermost index down to 0, so index + 1 is always placed
            // before it is read.
            for (int index = (count / 2) - 1; index >= 0; index--)
            {
                if (i == 0)
                {
                    // Innermost lower array: half the spacing plus half its own width below the
                    // centre BottomX.
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (systemGroup.CenterPositions.BottomX) - (systemGroup.LoudSpeakerSpacing / 2) - (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index].GeneratedLoudSpeakerId) / 2);
                    // Top and bottom X are made equal, so the array gets a single X.
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    i++;
                }
                else
                {
                    // Step down from the neighbour's centre by half the neighbour's width, one
                    // spacing and half this array's width.
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (loudSpeakerDTOList[index + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) - (ArrayInfoCalc.GetWidthOfArray((loudSpeakerDTOList[index + 1].GeneratedLoudSpeakerId)) / 2) - systemGroup.LoudSpeakerSpacing - (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index].GeneratedLoudSpeakerId) / 2);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }

            i = 0;
            // Upper half starts at count / 2 and mirrors the lower half, stepping up from index -
            // 1.
            for (int index = count / 2; index < count; index++)
            {
                if (i == 0)
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (systemGroup.CenterPositions.BottomX) + (systemGroup.LoudSpeakerSpacing / 2) + (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index].GeneratedLoudSpeakerId) / 2);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    i++;
                }
                else
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (loudSpeakerDTOList[index - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) + (ArrayInfoCalc.GetWidthOfArray((loudSpeakerDTOList[index - 1].GeneratedLoudSpeakerId)) / 2) + systemGroup.LoudSpeakerSpacing + (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index].GeneratedLoudSpeakerId) / 2);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }
        }

        /// <summary>
        /// This method handles the position update for Edge to Edge for odd array.
        /// </summary>
        /// <param name="systemGroup"></param>
        public void HandleOddArraysPositionUpdateOnSpacingMethodEdgeToEdge(SystemGroupDTO systemGroup)
        {
            // Edge to edge, odd count: the middle array at index count / 2 takes the centre TopX
            // and BottomX as they are, while every other array gets one X, derived from BottomX,
            // for both. The first neighbour on each side clears half the middle array's width, one
            // spacing and half its own width. Example with centre BottomX 0, spacing 2 and three
            // arrays each 4 wide: index 0 gets 0 - 2 - 2 - 2 = -6 and index 2 gets 6, so each
            // outer edge stays 2 away from the middle array's edges at -2 and 2. A single array
            // gets only the centre values, because both loops are empty.
            var loudSpeakerDTOList = systemGroup.LoudSpeakerDTO;
            int count = systemGroup.LoudSpeakerDTO.Count;
            int i = 0;

            loudSpeakerDTOList[count / 2].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroup.CenterPositions.TopX;
            loudSpeakerDTOList[count / 2].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroup.CenterPositions.BottomX;

            // Starts one below the middle so the middle array keeps the centre values.
            for (int index = (count / 2) - 1; index >= 0; index--)
            {
                if (i == 0)
                {
                    // Here index + 1 is the middle array, so its width is half-cleared along with
                    // this array's own.
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (systemGroup.CenterPositions.BottomX) - (systemGroup.LoudSpeakerSpacing) - (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index + 1].GeneratedLoudSpeakerId) / 2) - (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index].GeneratedLoudSpeakerId) / 2);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    i++;
                }
                else
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (loudSpeakerDTOList[index + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) - (ArrayInfoCalc.GetWidthOfArray((loudSpeakerDTOList[index + 1].GeneratedLoudSpeakerId)) / 2) - systemGroup.LoudSpeakerSpacing - (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index].GeneratedLoudSpeakerId) / 2);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }

            i = 0;
            // Starts one above the middle, mirroring the lower loop with index - 1 as the inner
            // neighbour.
            for (int index = (count / 2) + 1; index < count; index++)
            {
                if (i == 0)
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (systemGroup.CenterPositions.BottomX) + (systemGroup.LoudSpeakerSpacing) + (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index - 1].GeneratedLoudSpeakerId) / 2) + (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index].GeneratedLoudSpeakerId) / 2);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    i++;
                }
                else
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (loudSpeakerDTOList[index - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) + (ArrayInfoCalc.GetWidthOfArray((loudSpeakerDTOList[index - 1].GeneratedLoudSpeakerId)) / 2) + systemGroup.LoudSpeakerSpacing + (ArrayInfoCalc.GetWidthOfArray(loudSpeakerDTOList[index].GeneratedLoudSpeakerId) / 2);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }
        }

        /// <summary>
        /// This method handles the position update for Center to Center for even array.
        /// </summary>
        private static void HandleEvenArraysPositionUpdateOnSpacingMethodCenterToCenter(SystemGroupDTO systemGroup)
        {

            // Centre to centre, even count: widths are ignored, array centres are one
            // LoudSpeakerSpacing apart, and the two innermost arrays sit half a spacing either
            // side of the centre BottomX. Example with BottomX 10, spacing 2 and four arrays:
            // index 1 gets 9, index 0 gets 7, index 2 gets 11 and index 3 gets 13.
            var loudSpeakerDTOList = systemGroup.LoudSpeakerDTO;
            int count = systemGroup.LoudSpeakerDTO.Count;
            int i = 0;

            for (int index = (count / 2) - 1; index >= 0; index--)
            {
                if (i == 0)
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (systemGroup.CenterPositions.BottomX) - ((systemGroup.LoudSpeakerSpacing / 2));
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    i++;
                }
                else
                {
                    // Each further array is one full spacing below its already placed inner
                    // neighbour.
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (loudSpeakerDTOList[index + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) - (systemGroup.LoudSpeakerSpacing);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }

            i = 0;
            for (int index = count / 2; index < count; index++)
            {
                if (i == 0)
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (systemGroup.CenterPositions.BottomX) + (systemGroup.LoudSpeakerSpacing / 2);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    i++;
                }
                else
                {
                    // Each further array is one full spacing above its already placed inner
                    // neighbour.
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (loudSpeakerDTOList[index - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) + (systemGroup.LoudSpeakerSpacing);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }
        }

        /// <summary>
        /// This method handles the position update for Center to Center for odd array.
        /// </summary>
        private static void HandleOddArraysPositionUpdateOnSpacingMethodCenterToCenter(SystemGroupDTO systemGroup)
        {
            // Centre to centre, odd count: the middle array at index count / 2 takes the group
            // centre, top and bottom separately. Its neighbours sit one spacing
            // either side of the centre BottomX.
            var loudSpeakerDTOList = systemGroup.LoudSpeakerDTO;
            // Example with BottomX 10, spacing 2 and five arrays: index 2 takes the centre values,
            // index 1 gets 8, index 0 gets 6, index 3 gets 12 and index 4 gets 14.
            int count = systemGroup.LoudSpeakerDTO.Count;
            int i = 0;

            loudSpeakerDTOList[count / 2].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = systemGroup.CenterPositions.TopX;
            loudSpeakerDTOList[count / 2].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = systemGroup.CenterPositions.BottomX;

            for (int index = (count / 2) - 1; index >= 0; index--)
            {
                if (i == 0)
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (systemGroup.CenterPositions.BottomX) - (systemGroup.LoudSpeakerSpacing);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    i++;
                }
                else
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (loudSpeakerDTOList[index + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) - (systemGroup.LoudSpeakerSpacing);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }

            i = 0;
            for (int index = (count / 2) + 1; index < count; index++)
            {
                if (i == 0)
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (systemGroup.CenterPositions.BottomX) + (systemGroup.LoudSpeakerSpacing);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                    i++;
                }
                else
                {
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = (loudSpeakerDTOList[index - 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX) + (systemGroup.LoudSpeakerSpacing);
                    loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeakerDTOList[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                }
            }
        }

        /// <summary>
        /// Saves one array through either the top-position or the bottom-position update, as the
        /// flag chooses; the X values were already written into the DTO by the handlers.
        /// </summary>
        private void UpdateLoadArraysPosition(LoudSpeakerDTO systemGroupArray, bool useTopPosition)
        {
            if (useTopPosition)
            {
                _loudSpeakerPositionDataAccess.UpdateLoadArraysDataWithTopPosition(systemGroupArray);
            }
            else
            {
                _loudSpeakerPositionDataAccess.UpdateLoadArraysDataWithBottomPosition(systemGroupArray);
            }
        }
    }
}
