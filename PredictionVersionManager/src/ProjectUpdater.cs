/*
 * Upgrades an older saved project in place by remapping enum values along fixed one-step chains.
 * Array inputs get their type, focus mode, subwoofer orientation and unit suspension points
 * remapped. System group loudspeakers get their orientation remapped. Array frames get their
 * suspension mode and points shifted. Running UpdateModel twice on one model shifts the values
 * again; for example, Cardioid becomes Wide and then Tight.
 */
using CommonSgfEnums;
using PredictionDTO.Mechanics;
using PredictionDTO.Projects;
using PredictionSystems;

namespace PredictionVersionManager
{
    public static class ProjectUpdater
    {
        public static void UpdateModel(SaveProjectModel saveModel)
        {
            foreach (ArrayInputs arrayInputs in saveModel.ArrayInputsToME)
            {
                // Cluster arrays become Expert mode with Cardioid subwoofers, and ToM arrays
                // become Simple-mode clusters. Delay arrays have their orientation shifted one
                // step. Every other type is set to Cardioid.
                switch ((ArrayType)arrayInputs.ArrayType)
                {
                    case ArrayType.Cluster:
                        {
                            arrayInputs.ModeType = (int)FocusModeType.Expert;
                            arrayInputs.SubWooferOrientation = SubWooferOrientation.Cardioid;
                            break;
                        }

                    case ArrayType.Delay:
                        {
                            arrayInputs.SubWooferOrientation = GetSubwooferOrientation(arrayInputs.SubWooferOrientation);
                            break;
                        }

                    case ArrayType.ToM:
                        {
                            arrayInputs.ArrayType = (int)ArrayType.Cluster;
                            arrayInputs.ModeType = (int)FocusModeType.Simple;
                            arrayInputs.SubWooferOrientation = SubWooferOrientation.Cardioid;
                            break;
                        }

                    default:
                        arrayInputs.SubWooferOrientation = SubWooferOrientation.Cardioid;
                        break;
                }
                // This runs after the switch, so it only fills in modes still None, such as a
                // Delay array saved without a mode.
                if (arrayInputs.ModeType == (int)FocusModeType.None)
                {
                    arrayInputs.ModeType = (int)FocusModeType.Simple;
                }
                foreach (UnitInArray unitInArray in arrayInputs.UnitsInArray)
                {
                    // Null suspension modes are skipped and stay null.
                    if (unitInArray.SuspensionPointsMode != null)
                    {
                        unitInArray.SuspensionPointsMode = ConvertSuspensionType(unitInArray.SuspensionPointsMode);
                    }
                }
            }
            foreach (var systemGroup in saveModel.SystemGroups)
            {
                foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
                {
                    loudSpeaker.Orientation = GetSubwooferOrientation(loudSpeaker.Orientation);
                }
            }
            foreach (var arrayFrameOptionsDTO in saveModel.ArrayFrames)
            {
                // The else-if stops a Manual frame from moving twice: it becomes Target and stays
                // there. A frame saved as Target becomes Physical.
                if (arrayFrameOptionsDTO.SuspensionMode == (int)CalculateMode.Manual)
                {
                    arrayFrameOptionsDTO.SuspensionMode = (int)CalculateMode.Target;
                }
                else if (arrayFrameOptionsDTO.SuspensionMode == (int)CalculateMode.Target)
                {
                    arrayFrameOptionsDTO.SuspensionMode = (int)CalculateMode.Physical;
                }
                arrayFrameOptionsDTO.SuspensionPoints = (ArrayFrameSuspensionType)ConvertSuspensionType(arrayFrameOptionsDTO.SuspensionPoints);
            }
        }

        private static SubWooferOrientation GetSubwooferOrientation(SubWooferOrientation subWooferOrientation)
        {
            // Cardioid maps to Wide and Wide maps to Tight. Every other orientation, Tight
            // included, falls to the Cardioid default; for example, Column becomes Cardioid.
            SubWooferOrientation newSubwooferOrientation = SubWooferOrientation.Cardioid;

            if (subWooferOrientation.Equals(SubWooferOrientation.Cardioid))
            {
                newSubwooferOrientation = SubWooferOrientation.Wide;
            }
            else if (subWooferOrientation.Equals(SubWooferOrientation.Wide))
            {
                newSubwooferOrientation = SubWooferOrientation.Tight;
            }
            return newSubwooferOrientation;
        }
        private static ArrayFrameSuspensionType? ConvertSuspensionType(ArrayFrameSuspensionType? suspensionPointsMode)
        {
            // Because the chain is else-if, each value moves exactly one step, so Left becomes
            // CenterTop, not X. Unlisted values come back unchanged, and so does null, since a
            // null nullable never equals a concrete enum value.
            if (suspensionPointsMode.Equals(ArrayFrameSuspensionType.Left))
            {
                suspensionPointsMode = ArrayFrameSuspensionType.CenterTop;
            }
            else if (suspensionPointsMode.Equals(ArrayFrameSuspensionType.CenterTop))
            {
                suspensionPointsMode = ArrayFrameSuspensionType.X;
            }
            else if (suspensionPointsMode.Equals(ArrayFrameSuspensionType.X))
            {
                suspensionPointsMode = ArrayFrameSuspensionType.RightTop;
            }
            else if (suspensionPointsMode.Equals(ArrayFrameSuspensionType.RightTop))
            {
                suspensionPointsMode = ArrayFrameSuspensionType.H;
            }
            return suspensionPointsMode;
        }
    }
}
