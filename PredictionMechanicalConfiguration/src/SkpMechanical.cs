/*
 * Reads a Sketchup file through one shared Skp2Gcf instance and, when that succeeds, copies its
 * GcfNew result into the prediction-dtos Gcf with GcfUtility.
 */
using MechEngLib;
using PredictionDTO.GCFThreeJS;


namespace PredictionMechanicalConfiguration
{
    public class SkpMechanical : ISkpMechanical
    {
        private readonly Skp2Gcf skp2Gcf;
        public SkpMechanical()
        {
            skp2Gcf = new Skp2Gcf();
        }

        public bool GetGcfForSketchupFile(string filePath, out Gcf gcf, out string error)
        {
            var result = skp2Gcf.GetGcfForSketchupFile(filePath, out GcfNew meGcf, out error);
            // The out value is always a new Gcf, so callers get an empty object rather than null
            // when the read fails.
            gcf = new Gcf();
            if (result)
            {
                GcfUtility.ConvertMEGcfToSolrozoGcf(gcf, meGcf);
            }
            return result;
        }
    }
}
