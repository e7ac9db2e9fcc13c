namespace PredictionDTO.AcousticsDTO
{
    /// <summary>
    /// Angle value for a rays display, tied to a system group array and optionally a unit.
    /// </summary>
    public class AcousticRaysAngleModel
    {
        /// <summary>
        /// Id of System Group Array
        /// </summary>
        public string SystemGroupArrayId { get; set; }

        /// <summary>
        /// Value of Angle
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// UnitId is not mandatory
        /// </summary>
        public string UnitId { get; set; }
    }

}
