/*
 * Holds an integer orientation and a list of unit id strings, empty by default.
 */
using System.Collections.Generic;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    internal class CGModel
    {
        public int Orientation { get; set; }
        public List<string> UnitIds { get; set; } = new();
    }
}
