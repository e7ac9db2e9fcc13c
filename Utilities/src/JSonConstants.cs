/*
 * Holds lowercase snake_case JSON property names for a parameter model, plus a JSON file name.
 * Code that reads properties by these strings finds a property only if the JSON spells it the same
 * way.
 */
namespace Utilities
{
    public static class JsonConstants
    {
        /// <summary>
        /// A relative name with no directory part.
        /// </summary>
        public const string FILTERS_FILE = "GALNELIX.json";

        // General Model
        public const string ID = "id";
        public const string NAME = "name";
        public const string PARAMETERS = "parameters";
        public const string CLASS_NAME = "class_name";
        public const string STEP_SIZE = "step_size";
        public const string IS_RESTRICTED = "is_restricted";
        public const string MIN = "min";
        public const string MAX = "max";
        public const string MEASURING_UNIT = "measuring_unit";
        public const string STEPS = "steps";
        public const string PARAM_GROUP = "param_group";
        public const string AMPLIFIERS = "amplifiers";
        public const string AMP_PARAMS = "amp_params";
        public const string CONTROL_FORMAT = "control_format";
        public const string PARAM_LEVEL = "param_level";
        public const string DEFAULT_VALUE = "default_value";
        public const string PARENT_CLASS_NAME = "parent_class_name";
        public const string ACCESS = "access";
        public const string ENUMS = "enums";
        public const string DEPENDS_ON = "depends_on";
        public const string DECIMAL_PRECISION = "decimal_precision";
    }
}
