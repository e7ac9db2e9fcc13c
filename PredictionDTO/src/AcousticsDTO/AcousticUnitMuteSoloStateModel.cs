using System;

namespace PredictionDTO.AcousticsDTO
{
    /// <summary>
    /// Mute And Solo Model in C# related to AcousticUnitMuteSoloState in prediction(Backend) side
    /// </summary>
    public class AcousticUnitMuteSoloStateModel : ICloneable
    {
        public string AcousticUnitId { get; set; }
        public string UnitRelativeId { get; set; }
        public string DisplayName { get; set; }
        public string LoudSpeakerId { get; set; }

        public bool IsMute { get; set; }
        public bool IsSolo { get; set; }

        public string Color  { get; set; }

        public object Clone()
        {
            var cloned =(AcousticUnitMuteSoloStateModel) this.MemberwiseClone();
            return cloned;
        }
    }
}
