/*
 * Declares operations that change loudspeaker arrays inside system groups. These cover position
 * and angle updates on LoudSpeakerDTO instances, gain, delay and angle setters addressed by string
 * id, and retrieval of a group's arrays. The rest copy mechanical, acoustic and linked-array data
 * from one unique mechanical id to another. Most members return void, so their effects land in the
 * passed objects or in state held by the implementer.
 */
using System.Collections.Generic;
using CommonSgfEnums;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface ILoudspeakerPositionDataAccess
    {
        //Position Values
        void SwapTopBottomXYPosition(LoudSpeakerDTO systemGroupArray, int rotationAngle);
        /// <summary>
        /// Takes both the old and the new orientation angle along with the group's X and Y
        /// coordinates, so an implementation can work from the change between angles rather than
        /// the new value alone.
        /// </summary>
        void UpdateXYPositionOnOrientationAngleChange(int oldOrientationAngle, LoudSpeakerDTO systemGroupArray, int newOrientationAngle, bool useTopPosition, double groupX, double groupY);
        /// <summary>
        /// Unlike the neighbouring position methods it returns an int, the same type as the
        /// orientation angle it is given.
        /// </summary>
        int UpdateXYZPositionOnZeroGroupRotation(int oldOrientationAngle, LoudSpeakerDTO systemGroupArray);
        void UpdateLoadArraysDataWithTopPosition(LoudSpeakerDTO systemGroupArray);
        void UpdateLoadArraysDataWithBottomPosition(LoudSpeakerDTO systemGroupArray);

        //Gain and Deley Values
        void UpdateSpeakerGain(string systemGroupArrayId, double gain);
        void UpdateSpeakerDelay(string systemGroupArrayId, double delay);
        void UpdateSpeakerLockDelay(string loudspeakerId, bool lockDelay);
        void UpdateSpeakerHAngle(string systemGroupArrayId, double hAngle);

        //Get SystemGroupArrays from SystemGroup
        List<LoudSpeakerDTO> GetSystemGroupArraysInOrder(string systemGroupId);
        /// <summary>
        /// Takes the SystemGroupDTO itself, whereas the in-order variant above takes only the group
        /// id.
        /// </summary>
        List<LoudSpeakerDTO> GetSystemGroupArraysInReverseOrder(SystemGroupDTO systemGroup);
        List<LoudSpeakerDTO> GetSystemGroupArrays(IEnumerable<string> systemGroupArrayIds);

        //CopyDataAcrossArrays
        void CopyAcousticUnitsInputToME(string uniqueMechIdToCopy, string uniqueMechIdToPaste, bool isDuplicateFlow);
        /// <summary>
        /// Unlike the Copy methods, it receives the units list directly plus a new RAngle value
        /// instead of a source mechanical id.
        /// </summary>
        void AddMechanicalUnitsInputToME(List<MechanicalUnitsInputToME> mechanicalUnitsInputs, string newUniqueMechanicalId, double newRAngle);
        void CopyMechanicalUnitsInputToME(string uniqueMechIdToCopy, double rollAngleToCopy, string uniqueMechIdToPaste);
        void CopyMechanicalUnitConfig(string uniqueMechIdToCopy, string uniqueMechIdToPaste);
        void CopyFrameOptions(string uniqueMechIdToCopy, string uniqueMechIdToPaste);
        void CopyArrayInputsMechanical(string uniqueMechIdToCopy, string uniqueMechIdToPaste, string linkedSystemGroupArrayId);
        void CopyAmplificationSection(string uniqueMechIdToCopy, string uniqueMechIdToPaste);
        void AddUnitsRelative(string currentUniqueMechanicalId, string newUniqueMechanicalId);
        void CopyUnitsRelatives(string uniqueMechIdToCopy, string uniqueMechIdToPaste, bool isDuplicateFlow);
        void CopyCircuitGroupInfo(string uniqueMechIdToCopy, string uniqueMechIdToPaste);
        void CopyArrayStatistics(string uniqueMechIdToCopy, string uniqueMechIdToPaste);
        void AddFramePoint(string uniqueMechIdToCopy, string uniqueMechIdToPaste);

        //CopyLinkedArrays
        void CopyGalnelixData(string systemGroupArrayId, string linkedSystemGroupArrayId);
        void CopyCabinetsMuteSoloStates(string sourceLoudSpeakerId, string destinationLoudSpeakerId);

        //handleSelectionCalls
        void UpdateSpeakerRAngle(string systemGroupArrayId, double rAngle, string newUniqueMechanicalId);
        /// <summary>
        /// isDuplicateFlow is optional, and callers that leave it out pass false.
        /// </summary>
        void UpdateSystemGroupArraysData(string linkedSystemGroupArrayId, LoudSpeakerDTO firstHalfSystemGroupArray, string axisAlignment, bool isMeldavel, bool isDuplicateFlow = false);
        void UpdateHAngleOnAxisAlignmentChange(string propertyValue, LoudSpeakerDTO systemGroupArray);
        void UpdateHAngleOnOrientationAngleChange(int angle, LoudSpeakerDTO systemGroupArray);
        void UpdateSpeakerOrientation(List<string> loudspeakerIds, SubWooferOrientation orientation);
        void UpdateRAngleInMechanicalUnitsInputToME(double rAngle, MechanicalUnitConfig mechanicalUnitConfig);
        void UpdateMechanicalArrayId(string currentUniqueMechanicalId, string arrayId);

        //Cabinet Defaults
        void CopyOrientationAndGainOfSubwoofersSymmetrically(string sourceUniqueMechId, string targetUniqueMechId);
        void CopyOrientationAndGainOfSubwoofers(string sourceUniqueMechId, string targetUniqueMechId);
    }
}
