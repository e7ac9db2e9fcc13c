using Newtonsoft.Json;
using PredictionSystems.Models;
using System;
using System.Collections.Generic;
using Point = Common.Mechanics.Point3DModel;
using CommonSgfEnums;
using System.Text.Json.Serialization;
using Utilities;
namespace PredictionDTO.ArrayTemplate
{
    /// <summary>
    /// Placement of a system group: center line of the arrays, symmetry and spacing between arrays.
    /// </summary>
    public class SystemGroupPosition
    {
        public string SystemGroupId { get; set; }

        /// <summary>
        /// Initialized so callers can set coordinates without a null check; a payload that sets
        /// this to null still replaces it.
        /// </summary>
        public ArrayCenterPositions ArrayCenterPositions { get; set; } = new ArrayCenterPositions();
        public bool SymmetryState { get; set; }
        public string SymmetryType { get; set; }
        public double ArraySpacing{get;set;}
    }
    /// <summary>
    /// Top and bottom points of the array center line, each as X, Y and Z.
    /// </summary>
    public class ArrayCenterPositions: ICloneable
    {
        public double TopX { get; set; }
        public double TopY { get; set; }
        public double TopZ { get; set; }
        public double BottomX { get; set; }
        public double BottomY { get; set; }
        public double BottomZ { get; set; }

        /// <summary>
        /// All six members are doubles, so this field-by-field copy is fully independent of the
        /// source.
        /// </summary>
        public object Clone()
        {
           return new ArrayCenterPositions()
           {
               TopX = TopX,
               TopY = TopY,
               TopZ = TopZ,
               BottomX = BottomX,
               BottomY = BottomY,
               BottomZ = BottomZ
           };
        }
        /// <summary>
        /// Converts in place, so calling it twice on the same instance converts twice; callers must
        /// track which unit the values are in.
        /// </summary>
        public void ConvertMetersToFeet()
        {
            TopX=DoubleExtensions.ConvertMetersToFeet(TopX);
            TopY=DoubleExtensions.ConvertMetersToFeet(TopY);
            TopZ=DoubleExtensions.ConvertMetersToFeet(TopZ);
            BottomX=DoubleExtensions.ConvertMetersToFeet(BottomX);
            BottomY=DoubleExtensions.ConvertMetersToFeet(BottomY);
            BottomZ=DoubleExtensions.ConvertMetersToFeet(BottomZ);
        }
    }
    /// <summary>
    /// Properties of a system group as used for file serialization and array setup.
    /// </summary>
    public class SystemGroupPropertiesModel
    {
        public string Configuration { get; set; }
        public int NoOfArrays { get; set; }
        public string Color { get; set; }

        public SubWooferOrientation Orientation { get; set; }
        public string SystemGroupName { get; set; }

        /// <summary>
        /// Gets or sets the system type for the system group used for file serialization
        /// </summary>
        public string SystemType { get; set; }

        public string Method { get; set; }

        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        public string ArrayId { get; set; }


        /// <summary>
        /// Gets or sets the amplifier type, for now available options are BKTAMP110, BKTAMP120, BKTAMP130,
        /// BKTAMP120B5, BKTAMP60B, BKTAMP30P
        /// </summary>
        public string Amplifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to allow mixed product types.
        /// If true, cabinet models need to be specified for each cabinet in the array, otherwise only uniqueModel property needs to be specified
        /// </summary>
        public bool AllowMixedProductTypes { get; set; }

        /// <summary>
        /// Gets or sets the angle of applied inclination. This is provided only when the method is inerclination
        /// </summary>
        public double VAngle { get; set; }

        /// <summary>
        /// Starts as an empty position so the nested ArrayCenterPositions is also never null on a
        /// fresh instance.
        /// </summary>
        public SystemGroupPosition SystemGroupPosition { set; get; } = new SystemGroupPosition();

        /// <summary>
        /// Gets or sets the spacing method
        /// </summary>
        public string SpacingMethod { get; set; }

        /// <summary>
        /// Gets or sets the orientation angle (clock position of array)
        /// </summary>
        public int OrientationAngle { get; set; }

        /// <summary>
        /// Starts empty, so an absent grouping means no entries rather than null.
        /// </summary>
        public List<PresetAndCircuitGroupingModel> PresetAndCircuitGroupingModel { get; set; } = new List<PresetAndCircuitGroupingModel>();

        public bool IsPointSourceWithAF { get; set; }

        public int FrameUnitsCount { get; set; }
    }
}
