using System.Collections.Generic;

namespace MechEngLib
{
    /// <summary>
    /// Venue geometry read from a drawing: planes, their vertices, plane groups and line blocks.
    /// </summary>
    public class GcfNew
    {
        public List<Plane_Solrozo> Planes = new List<Plane_Solrozo>();
        public List<Vertex> Vertices = new List<Vertex>();
        public Dictionary<string, List<string>> Groups = new Dictionary<string, List<string>>();
        public Dictionary<string, BlockOfLines> Blocks = new Dictionary<string, BlockOfLines>();
    }

    /// <summary>
    /// The lines of one tag, as consecutive x, y, z pairs of end points.
    /// </summary>
    public class BlockOfLines
    {
        public string TagName;
        public List<double> Points = new List<double>();
    }
}
