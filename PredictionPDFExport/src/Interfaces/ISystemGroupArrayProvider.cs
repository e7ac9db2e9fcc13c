/*
 * Supplies one system group, its loudspeaker list, the unit system flag, and helpers that adjust
 * an angle and add length units.
 */
using PredictionDTO.ArrayTemplate;

namespace PredictionPDFExport.Interfaces
{
    internal interface ISystemGroupArrayProvider
    {
        SystemGroupDTO GetSystemGroup();
        List<LoudSpeakerDTO> GetSystemGroupArrays();
        bool IsImperial();
        double GetHAngleUI(double arrayHAngle);
        string AppendLengthUnits(string value);
    }
}
