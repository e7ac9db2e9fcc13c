/*
 * Holds two property names. Each instance gets its own list, which callers can still modify.
 */
using System.Collections.Generic;

namespace Utilities
{
    public class LoudSpeakerContainer
    {
        public readonly List<string> AcousticsPropertyForMeData = new List<string>
        {
            "symmetryState", "vAngle"
        };
    }
}
