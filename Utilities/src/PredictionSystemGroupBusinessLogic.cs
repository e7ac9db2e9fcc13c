using System.Runtime.CompilerServices;

[assembly:InternalsVisibleTo("Tests")]

namespace Utilities
{
    public static class PredictionSystemGroupBusinessLogic
    {
        /// <summary>
        /// For MELDAVEL requests the key uses the loudspeaker id; otherwise it uses the roll angle,
        /// which is formatted with the current culture, e.g. "G1_2.5" or "G1_2,5".
        /// </summary>
        public static string GetUniqueMechanicalDataId(string systemGroupId, double rollAngle,string loudspeakerId, bool isMeldavel)
        {
            if(!isMeldavel)
            {
                return systemGroupId + "_" + rollAngle;
            }
            return systemGroupId + "_" + loudspeakerId;
        }

        /// <summary>
        /// Positions in the upper half are shifted down by half the array count, so the two halves
        /// share ids. With 6 arrays, half is 3, so position 5 gives 2 and position 3 stays 3.
        /// </summary>
        public static string GetUniqueMechanicalDataId(string systemGroupId, int position, int arraysCount)
        {
            int speakerPosition = position > arraysCount / 2 ? position - arraysCount/ 2 : position;
            return systemGroupId + speakerPosition;
        }

        /// <summary>
        /// Plain concatenation with no separator, so ("G1", "23") and ("G12", "3") give the same
        /// id.
        /// </summary>
        public static string GetUniqueMechanicalDataId(string systemGroupId, string loudspeakerId)
        {
            return systemGroupId + loudspeakerId;
        }
    }
}
