/*
 * Contract for a special object: a name and Id, an initial angle and position, a discretization
 * count, rangefinder X and Z, 2D data and edges keyed by string, a point order, and links to other
 * special objects.
 */
using PredictionDTO.SpecialObject;
using System.Collections.Generic;

namespace PredictionDTO.Interfaces
{
    public interface ISpecialObject
    {
        string Name { get; set; }
        string Id { get; set; }
        double InitAngle { get; set; }
        double InitX { get; set; }
        double InitY { get; set; }
        double InitZ { get; set; }
        int Discretization { get; set; }
        float RangeFinderX { get; set; }
        float RangeFinderZ { get; set; }
        Dictionary<string, SpecialObject2DData> SpecialObject2DData { get; set; }
        Dictionary<string, SOCEdges> Edges { get; set; }
        string[] SoPointsOrder { get; set; }
        Dictionary<string, string> LinkedSoIdsAndMirroredAxis { get; set; }
        /// <summary>
        /// IsLinked and ParentSoIdWhenLinked are separate properties, and the interface keeps
        /// nothing consistent between them.
        /// </summary>
        bool IsLinked { get; set; }
        string ParentSoIdWhenLinked { get; set; }
    }
}
