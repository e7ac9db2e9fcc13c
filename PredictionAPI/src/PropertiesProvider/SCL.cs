/*
 * Finds the ids of the first and last acoustic units that belong to either the primary loudspeaker
 * product or its mirrored counterpart, matching units by ProductId. When both products are
 * present, first is the unit at the lower of the two first positions and last is the unit at the
 * higher of the two last positions. When only one product is present, its own first and last units
 * are used. When neither is present, both outputs fall back to the first unit in the list.
 */
using PredictionDTO.Mechanics;
using PredictionSystems;

namespace PredictionAPI.PropertiesProvider
{
    public class SCL : ISCL
    {
        /// <summary>
        /// Assigns the first acoustic unit and the last acoustic unit separately for primary speaker and identical primary speaker.
        /// The identical primary speaker refers to a mirrored loudspeaker with the orientation flipped.
        /// </summary>
        public void GetPreRequisitesForSCL(List<AcousticUnitModel> acousticUnits, ArrayAcousticUnit? primarySpeaker, ArrayAcousticUnit? identicalPrimarySpeaker, out string? firstPrimaryAcousticUnitId, out string? lastPrimaryAcousticUnitId)
        {
            AcousticUnitModel? firstActualPrimaryAU = null;
            AcousticUnitModel? lastActualPrimaryAU = null;
            if (primarySpeaker != null)
            {
                // First and last follow list order, not Position, while the combined case below
                // compares by Position.
                firstActualPrimaryAU = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(primarySpeaker.ProductId));
                lastActualPrimaryAU = acousticUnits.LastOrDefault(x => x.ProductId.Equals(primarySpeaker.ProductId));
            }

            AcousticUnitModel? firstMirroredPrimaryAU = null;
            AcousticUnitModel? lastMirroredPrimaryAU = null;
            if (identicalPrimarySpeaker != null)
            {
                firstMirroredPrimaryAU = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
                lastMirroredPrimaryAU = acousticUnits.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
            }

            firstPrimaryAcousticUnitId = string.Empty;
            if (firstActualPrimaryAU != null && firstMirroredPrimaryAU != null)
            {
                int minPosition = Math.Min(firstActualPrimaryAU.Position, firstMirroredPrimaryAU.Position);
                // Example: the primary's first unit is at Position 2 and the mirrored product's
                // first unit is at Position 5, so the unit at Position 2 is chosen, looked up
                // again by Position.
                firstPrimaryAcousticUnitId = acousticUnits.FirstOrDefault(x => x.Position.Equals(minPosition)).AcousticUnitId;
            }

            lastPrimaryAcousticUnitId = string.Empty;
            if (lastActualPrimaryAU != null && lastMirroredPrimaryAU != null)
            {
                int maxPosition = Math.Max(lastActualPrimaryAU.Position, lastMirroredPrimaryAU.Position);
                lastPrimaryAcousticUnitId = acousticUnits.FirstOrDefault(x => x.Position.Equals(maxPosition)).AcousticUnitId;
            }

            // These overrides run after the combined case and apply when only one product matched,
            // replacing the empty strings set above.
            if (firstActualPrimaryAU == null)
            {
                firstPrimaryAcousticUnitId = firstMirroredPrimaryAU?.AcousticUnitId;
                lastPrimaryAcousticUnitId = lastMirroredPrimaryAU?.AcousticUnitId;
            }
            if (firstMirroredPrimaryAU == null)
            {
                firstPrimaryAcousticUnitId = firstActualPrimaryAU?.AcousticUnitId;
                lastPrimaryAcousticUnitId = lastActualPrimaryAU?.AcousticUnitId;
            }
            // This is reached when neither product matched, because both overrides above then
            // yield null.
            if (string.IsNullOrEmpty(firstPrimaryAcousticUnitId))
            {
                firstPrimaryAcousticUnitId = acousticUnits[0]?.AcousticUnitId;
                lastPrimaryAcousticUnitId = acousticUnits[0]?.AcousticUnitId;
            }
        }
    }
}
