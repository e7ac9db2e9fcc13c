using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json.Linq;
using Utilities;

namespace MechEngLib
{
    public partial class MechEngine
    {
        /// <summary>
        /// Marker points per labelled unit, filled by GetCoordinatesForLabels.
        /// </summary>
        public List<PointF?[]> CoordinatesForLabelArray;

        /// <summary>
        /// Sets up the arrays of an EASE GLL export like SetUpArrays, and keeps each array with its
        /// ArrayInfo and its units' gain, delay and preset for ExportEaseGllDataForArray.
        /// </summary>
        public bool SetUpArraysForEaseGll(string jsonInput, ref string ErrorMessageIfAny)
        {
            var retVal = true;
            ArrayModels = new List<ArrayModel>();
            ArraysInfo = new List<ArrayInfo>();
            foreach (var arrayEntry in JObject.Parse(jsonInput).Value<JArray>("ArraysInputs"))
            {
                var arrayInputs = (JObject)arrayEntry["ArrayInputs"];
                var arrayModel = ArrayModel.GetArray(arrayInputs);
                var units = arrayInputs.Value<JArray>("unitsInArray");
                for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                {
                    arrayModel[i].Gain = units[i].Value<float>("Gain");
                    arrayModel[i].Delay = units[i].Value<float>("Delay");
                    arrayModel[i].Preset = units[i].Value<string>("Preset");
                }
                if (!SetUserInput(ref arrayModel))
                {
                    ErrorMessageIfAny += "Array Id : " + arrayModel.ArrayId.ToString() + " - " + arrayModel.ErrorMessage;
                    retVal = false;
                }
                ArrayModels.Add(arrayModel);
                ArraysInfo.Add(arrayEntry["ArrayInfo"].ToObject<ArrayInfo>());
            }
            return retVal;
        }

        /// <summary>
        /// Places a ground stack (or a distributed-subwoofer column) from the ground up: the bottom
        /// unit (IndexOfFirst) stands at the origin and every unit above rests its bottom front point
        /// H on the top O of the unit below. P of unit i is the weight of units i to the bottom, so
        /// P[0] is the whole stack, and Ga its CoG. The outputs are measured from the ground under
        /// the supporting unit (OffsetVal).
        /// </summary>
        public bool GeometricCalcsGS(ArrayModel arrayModel, bool forPrintPDF = false)
        {
            int count = arrayModel.NumberOfObjects;
            geoData = new GeometricData[count].Select(eachItem => new GeometricData()).ToArray();
            if (arrayModel.output == null)
                arrayModel.output = new ArrayOutput(in arrayModel);
            productStore.GetXoffset(arrayModel.First.ProductId, out XOffsetGS, out YOffsetGS);

            float weight = 0, momentX = 0, momentY = 0;
            for (int i = count - 1; i >= 0; i--)
            {
                var unit = arrayModel[i];
                var angle = unit.AngleAbsoluteInRad;
                if (i < count - 1)
                    geoData[i].O = geoData[i + 1].O - new SizeF(PointRotate(GetBottomConnectionPoint(unit), angle));
                var origin = new SizeF(geoData[i].O);
                GetTopRearConnectionPoint(unit, out var pointA);
                geoData[i].A = PointRotate(pointA, angle) + origin;
                geoData[i].B = PointRotate(GetBottomRearConnectionPoint(unit), angle) + origin;
                geoData[i].H = PointRotate(GetBottomConnectionPoint(unit), angle) + origin;
                geoData[i].G = PointRotate(GetCoG(unit), angle) + origin;
                geoData[i].L = PointRotate(GetAcousticCenterPoint(unit), angle) + origin;

                weight += GetWeight(unit);
                momentX += geoData[i].G.X * GetWeight(unit);
                momentY += geoData[i].G.Y * GetWeight(unit);
                geoData[i].P = weight;
                geoData[i].Ga = new PointF(momentX / weight, momentY / weight);
            }
            arrayModel.ArrayCoG = geoData[0].Ga;

            // A NO_FRAME entry stands on the ground points of the unit above it.
            int support = arrayModel.First.ProductId == "NO_FRAME" ? arrayModel.IndexOfFirst - 1 : arrayModel.IndexOfFirst;
            PointF[] groundPoints = GetGroundPoints(arrayModel.unitsInArray, arrayModel.IndexOfFirst);
            OffsetVal = new Point3D(geoData[support].O.X, 0, geoData[support].O.Y + groundPoints[0].Y);

            for (int i = 0; i < count; i++)
            {
                var position = new Point3D(geoData[i].H, 0);
                position.Offset3D(OffsetVal);
                arrayModel.output[i].SetPosition3D(position);
                arrayModel.output[i].SetAcousticalCenter(geoData[i].L, OffsetVal);
            }
            var top = new Point3D(geoData[0].O, 0);
            top.Offset3D(OffsetVal);
            arrayModel.output.array_top = new PointForOutput(top);
            return true;
        }

        /// <summary>
        /// Front view for the rigging manual PDF: the acoustical units are drawn flat, each hanging
        /// straight from the bottom front point H of the unit above.
        /// </summary>
        private bool GeometricCalcsPDF(ArrayModel arrayModel)
        {
            for (int i = 1; i < arrayModel.NumberOfObjects; i++)
            {
                if (ProductStore.IsAcousticalUnit(arrayModel[i]))
                {
                    var origin = new SizeF(geoData[i - 1].H);
                    arrayModel[i].AngleAbsolute = 0;
                    geoData[i].H = GetBottomConnectionPoint(arrayModel[i]) + origin;
                    geoData[i].L = GetAcousticCenterPoint(arrayModel[i]) + origin;
                    arrayModel.output[i].SetPosition(geoData[i].H);
                    arrayModel.output[i].SetAcousticalCenter(geoData[i].L);
                    arrayModel.output[i].AngleForUnitInDeg = 0;
                }
            }
            return true;
        }

        /// <summary>
        /// CoG of a suspension-bar array hung at angleInDeg: the bar and the unit under it take the
        /// angle and the units below keep their relative angles. The angles are restored afterwards.
        /// </summary>
        private PointF CG_CalcsSB(ArrayModel arrayModel, float angleInDeg)
        {
            var angles = arrayModel.unitsInArray.Select(eachItem => eachItem.AngleAbsolute).ToArray();
            arrayModel[0].AngleAbsolute = angleInDeg;
            arrayModel[1].AngleAbsolute = angleInDeg;
            for (int j = 2; j < arrayModel.NumberOfObjects; j++)
            {
                arrayModel[j].AngleAbsolute = arrayModel[j - 1].AngleAbsolute - arrayModel[j].AngleRelative;
            }
            GeometricCalcs(arrayModel);
            for (int j = 0; j < arrayModel.NumberOfObjects; j++)
            {
                arrayModel[j].AngleAbsolute = angles[j];
            }
            return arrayModel.ArrayCoG;
        }
    }
}
