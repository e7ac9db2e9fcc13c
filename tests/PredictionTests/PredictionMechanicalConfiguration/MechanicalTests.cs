/*
 * Checks when a frame gets the angle label 999 and needs an angle suggestion from ME. This happens
 * only for an EndFire48Degrees frame on either aux-pole suspension; every other case shown gives
 * 0.
 */
using PredictionMechanicalConfiguration;
using PredictionSystems;
using Utilities;
using Xunit;

namespace PredictionTests.PredictionMechanicalConfiguration;

public class MechanicalTests
{
    [Theory]
    [InlineData(ArrayFrameSuspensionType.AuxPoleWithDownTilt, ArrayFrameType.EndFire48Degrees, 999)]
    [InlineData(ArrayFrameSuspensionType.AuxPoleUpTilt, ArrayFrameType.EndFire48Degrees, 999)]
    [InlineData(ArrayFrameSuspensionType.SinglePoint, ArrayFrameType.EndFire48Degrees, 0)]
    [InlineData(ArrayFrameSuspensionType.AuxPoleWithDownTilt, ArrayFrameType.SB, 0)]
    public void EndFireFrameOnAnAuxPoleGetsTheSuggestedAngleLabel(ArrayFrameSuspensionType suspension, ArrayFrameType frame, int label)
    {
        // The frame text is "SB " followed by the frame's enum description.
        string frameType = "SB " + EnumHelper.GetEnumDescription(frame);

        Assert.Equal(label, SbAngleSuggestionLogic.GetAngleLabelForAddSystemGroup(frameType, suspension));
        // A suggestion is needed for a "SpeakerCount" change exactly when the label is 999, and
        // never for a "vAngle" change in these cases.
        Assert.Equal(label == 999, SbAngleSuggestionLogic.IsAngleSuggestionNeededFromME("acousticunit_1 SpeakerCount", suspension, frameType));
        Assert.False(SbAngleSuggestionLogic.IsAngleSuggestionNeededFromME("acousticunit_1 vAngle", suspension, frameType));
    }
}
