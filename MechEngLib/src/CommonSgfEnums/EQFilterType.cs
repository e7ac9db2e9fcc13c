using System.ComponentModel;

namespace CommonSgfEnums
{
    /// <summary>
    /// NumOfEnums is given the explicit value 5 and a description, so it must be updated by hand
    /// when a filter type is added.
    /// </summary>
    public enum EQFilterType
    {
        [Description("Unknown")] Unknown = 0,                       //LLT
        [Description("HP Shelf 6dB/oct")] HPSh1 = 1,                //Large Format

        //only valid for 2 ND Filter in EQ point
        [Description("HP Shelf EQ")] HPSh2 = 2,                 //for Bifocal and Presentation

        //only valid for 1st and 2nd Filter in EQ point
        [Description("Parametric EQ")] PEQ = 3,                     //for Bifocal

        /// <summary>
        /// Adding a filter type before NumOfEnums needs NumOfEnums renumbered, since its value is
        /// fixed.
        /// </summary>
        [Description("ASC I-TECH")] ASC_I_TECH = 4, //for Default              
        [Description("NumOfEnums")] NumOfEnums = 5,
    }
}
