/*
 * Links an array id and a configuration to a system group id.
 */
namespace PredictionDTO.ArrayTemplate
{
    public class SystemGroupInfoModel
    {
        public string ArrayId { get; set; }
        public string Configuration { get; set; }
        public string SystemGroupId { get; set; }
    }
}
