/*
 * Lists the ways an array frame can be suspended; the first five members carry display text in
 * Description attributes, and that text can differ from the member name.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
namespace PredictionSystems
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ArrayFrameSuspensionType
    {
        [Description("Unknown")]
        Unknown,
        /// <summary>
        /// SinglePoint displays as Single, so Description text cannot be matched against member
        /// names.
        /// </summary>
        [Description("Single")]
        SinglePoint,
        [Description("Dual - Front/Rear")]
        DualPoint_FrontBack,
        [Description("Dual - Side by Side")]
        DualPoint_SideBySide,
        [Description("Quad")]
        QuadPoint,
        DoubleClamp, AuxPoleUpTilt, AuxPoleWithDownTilt, BarWithBumpers, BarWithMotors, ConductorCrateHanging, CrateHanging, Custom, Front, PickPoint, SinglePointLow, SoldierMountHighAdjust, SurfaceMountBackHangHighAdjust, TopFrontOnly, TopOnly, air, compression, freeHanging, noAF
    }
}
