/*
 * Runs the import of one SKP file. GetUnitsFromSKP creates a ReadSKP, loads the native library and
 * maps the file's unit code to an ImportUnits value and a scale to meters. GetGcfForSketchupFile
 * then runs GetVenueFromSKP with that scale and the stored grouping options to fill a GcfNew. The
 * reader and ScaleUnits pass between the two steps through fields, and GetGcfForSketchupFile
 * always runs the unit step first.
 */
using System;
using MechEngLib;
using Utilities;

namespace MechEngLib
{
    public class Skp2Gcf
    {
        private ImportUnits _unitType;
        private ImportGroupBy _groupPlanes;
        private ImportGroupBy _groupLines;
        private bool bTagForLines;        
        private ReadSKP FreadSKP;

        /// <summary>
        /// Each call replaces FreadSKP with a new reader. The -2 and -3 codes become UNKNOWN with a
        /// message, and exceptions are caught and reported the same way.
        /// </summary>
        public ImportUnits GetUnitsFromSKP(string FilePath, out string error)
        {
            error = string.Empty;
            FreadSKP = new ReadSKP();

            try
            {
                int resValue = FreadSKP.GetUnitsData(FilePath);

                if (resValue == -2)
                {
                    error = "Error! Problem with DLL";
                    return ImportUnits.UNKNOWN;
                }
                else if (resValue == -3)
                {
                    error = "Error! Problem with input file";
                    return ImportUnits.UNKNOWN;
                }

                ImportUnits _unitType = ImportUnits.Inches;

                // Codes 0 to 4 map to inches, feet, millimeters, centimeters and meters.
                // ScaleUnits is meters per unit, so 12 feet become 12 × 0.3048 = 3.6576. Any other
                // code gives UNKNOWN and leaves coordinates unscaled.
                switch (resValue)
                {
                    case 0:
                        _unitType = ImportUnits.Inches;
                        ScaleUnits = 0.0254f;
                        break;
                    case 1:
                        _unitType = ImportUnits.Feet;
                        ScaleUnits = 0.3048f;
                        break;
                    case 2:
                        _unitType = ImportUnits.Millimeters;
                        ScaleUnits = 0.001f;
                        break;
                    case 3:
                        _unitType = ImportUnits.Centimeters;
                        ScaleUnits = 0.01f;
                        break;
                    case 4:
                        _unitType = ImportUnits.Meters;
                        ScaleUnits = 1.0f;
                        break;
                    default:
                        _unitType = ImportUnits.UNKNOWN;
                        ScaleUnits = 1.0f;
                        break;
                }

                return _unitType;
            }
            catch (Exception ex)
            {
                error = "Error reading SKP file: " + ex.Message;
                return ImportUnits.UNKNOWN;
            }
        }

        public bool GetGcfForSketchupFile(string filePath, out GcfNew gcf, out string error)
        {
            error = string.Empty;
            gcf = new GcfNew();

            // Sets ScaleUnits and FreadSKP for the call below. GetVenueFromSKP clears error on
            // entry, so its message is the one the caller sees.
            ImportUnits convertFromUnitType = GetUnitsFromSKP(filePath, out error);

            try
            {
                if (FreadSKP == null)
                {
                    error = "ReadSKP object is not initialized. Call GetUnitsFromSKP first.";
                    return false;
                }

                // On failure the reader is disposed, which releases the library if it is still
                // loaded; on success GetVenueFromSKP has already released it.
                if (!FreadSKP.GetVenueFromSKP(ScaleUnits, _groupPlanes, _groupLines, bLines, bTagForLines, ref gcf, ref error))
                {
                    FreadSKP?.Dispose();
                    FreadSKP = null;
                    return false;
                }            
            }
            catch (Exception ex)
            {
                error = "Error processing DXF/DWG file: " + ex.Message;
                FreadSKP?.Dispose();
                FreadSKP = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// ScaleUnits stays 1 until GetUnitsFromSKP sets it.
        /// </summary>
        private bool bLines = true;
        private float ScaleUnits = 1;
    }
}
