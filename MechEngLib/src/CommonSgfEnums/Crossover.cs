using System.ComponentModel;

namespace CommonSgfEnums
{
    /// <summary>
    /// Values after NONE are implicit, so inserting a member shifts every later value; add new
    /// crossovers only at the end.
    /// </summary>
    public enum Crossover
    {
        [Description("Fullrange")] NONE = 0,
        [Description("X")] CX,      // cross-over at 1kHz
        [Description("60")] C60,     //cross-over at 600Hz
        [Description("80")] C80,     //cross-over at 800Hz
        [Description("3WX")] C3WX,   //3-way cross-over at 250Hz and 3kHz
        [Description("ST")] C2W,     //2-way cross over for Standard EQ and 1kHz in bass cabinet, 2kHz in top cabinet
        [Description("LT")] C2WX,    //2-way cross over for LT EQ and 1kHz in bass cabinet, 2kHz in top cabinet
        [Description("DF")] CDF,     //2-way cross over for Dance Floor EQ and 1kHz in bass cabinet, 2kHz in top cabinet
        [Description("100")] C100,   //2-way cross over for Standard EQ 1kHz in bass cabinet, 2kHz in top cabinet
        [Description("120")] C120,   //Cross-over at 1.2kHz
        [Description("160")] C160,   //Cross-over at 1.6kHz
        [Description("300")] C300,   //Cross-over at 3kHz
        [Description("60-120")] C60_120,  //Cross-over at 600Hz & 1.2kHz
        [Description("60-160")] C60_160,  //Cross-over at 600Hz & 1.6kHz
        [Description("60-300")] C60_300,  //Cross-over at 600Hz & 3kHz
        [Description("3W60")] C3W60, // 3-way cross-over at 250Hz and 600Hz
        [Description("3W80")] C3W80, //3-way cross-over at 250Hz and 800Hz
        /// <summary>
        /// This shares the "Fullrange" description with NONE, so a lookup from description text
        /// alone cannot tell the two apart.
        /// </summary>
        [Description("Fullrange")] C2W_BA,  //2-way cross-over for BA
        [Description("3W120")] C3W120 //3-way cross-over at 250Hz and 1.2kHz
    }
}
