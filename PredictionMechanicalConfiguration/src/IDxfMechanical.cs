using PredictionDTO.GCFThreeJS;

namespace PredictionMechanicalConfiguration
{
    /// <summary>
    /// Contract for importing DXF, DWG or PDF drawings as Gcf geometry.
    /// </summary>
    public interface IDxfMechanical
    {
        /// <summary>
        /// Retrives the Gcf from the flown.dxf or dwg file.
        /// </summary>
        /// <param name="unitType">The ME unit type. Can be 0 = Auto, 1 = US Feet, 2 = International Feet, 3 = US Inches, 4 = International Inches, 5 = Millimeters, 6 = Centimeters, 7 = Meters</param>
        /// <param name="planesGroupBy">Retrieved planes will be grouped by 0 = None, 1 = Color, 2 = Layer, or 3 = Depth</param>
        /// <param name="linesGroupBy">Retrieved lines will be grouped by 0 = None, 1 = Color, 2 = Layer, or 3 = Depth</param>
        /// <param name="importLines">If true, the retreived GCF file will have planes arranged from highest 'z' to lowest 'z'. And all the other lines that falls in between the 'z' range of these planes is returned with a list of points.</param>
        /// <param name="createTagForLines">This is to create a slightly bigger plane box for every line for prediction Canvas3D to detect the lines when mouse hovers over it.</param>
        /// <param name="gcf">Returns a valid object from prediction-dtos, if it succeds(returns true).</param>
        /// <param name="error">Returns a valid error string, if it fails(returns false).</param>
        /// <returns></returns>
        bool GetGcf(int unitType, int planesGroupBy, int linesGroupBy, bool importLines, bool createTagForLines, out Gcf gcf, out string error);

        /// <summary>
        /// Tries to get the unit type of a dwg/dxf/pdf file
        /// </summary>
        /// <param name="filePath">The filePath</param>
        /// <param name="isPdf">To check whether the file is pdf or not</param>
        /// <param name="error">Returns a valid error string, if it fails(returns false).</param>
        /// <returns></returns>
        int GetUnitFromFile(string filePath, bool isPdf, out string error);

        /// <summary>
        /// Cancels the ongoing import async operation
        /// </summary>
        void CancelImport();
    }
}
