/*
 * Shared base for PDF data providers: it holds the injected data access and manager and passes
 * simple queries through to the data access. It also turns numeric strings into display text with
 * a unit suffix. The data access's imperial flag picks both the conversion and the suffix.
 */
using System;
using PredictionMechanicalConfiguration;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Infrastructure;

namespace PredictionPDFExport.Providers
{
    abstract class AbstractProvider
    {
        protected readonly IPDFGeneratorDataAccess _pdfGeneratorDataAccess;
        protected readonly ISolrozoManager _solrozoManager;
        /// <summary>
        /// Unit suffixes appended to formatted numbers; the imperial length suffix is a bare foot
        /// mark with no leading space, while the others carry one.
        /// </summary>
        readonly string LengthUnit_Imperial = "'";
        readonly string LengthUnit_Metric = " m";
        readonly string WeightUnit_Imperial = " lbs";
        readonly string WeightUnit_Metric = " kg";

        protected AbstractProvider(IPDFGeneratorDataAccess pdfGeneratorDataAccess, ISolrozoManager solrozoManager)
        {
            _pdfGeneratorDataAccess = pdfGeneratorDataAccess;
            _solrozoManager = solrozoManager;
        }

        public string GetGroupName()
        {
            return _pdfGeneratorDataAccess.GetGroupName();
        }

        public virtual string GetNumberOfBoxes()
        {
            return _pdfGeneratorDataAccess.GetBoxTypes().Count.ToString();
        }


        public string AppendLengthUnits(string value)
        {
            string unit = LengthUnit_Metric;
            double num = Convert.ToDouble(value);

            if (_pdfGeneratorDataAccess.IsImperial())
            {
                unit = LengthUnit_Imperial;
                num = num.ConvertMetersToFeet();
            }

            value = num.TruncateValue().ToString();

            return value + unit;
        }
        /// <summary>
        /// Unlike the length helper, TruncateValue runs both before and after the kg-to-pounds
        /// conversion. Math.Ceiling then rounds up, so any fractional result is shown as the next
        /// whole number.
        /// </summary>
        protected string AppendWeightUnits(string value)
        {
            string unit = WeightUnit_Metric;
            double num = Convert.ToDouble(value).TruncateValue();

            if (_pdfGeneratorDataAccess.IsImperial())
            {
                unit = WeightUnit_Imperial;
                num = num.ConvertKgToPounds();
            }
            value = Math.Ceiling(num.TruncateValue()).ToString();
            return value + unit;
        }
        
        protected string AppendWeightUnitsForCableWeight(string value)
        {
            string unit = WeightUnit_Metric;
            double num = Convert.ToDouble(value).TruncateValue();

            if (_pdfGeneratorDataAccess.IsImperial())
            {
                unit = WeightUnit_Imperial;
                num = num.ConvertKgToPounds();
            }
            // Convert.ToInt32 on a double rounds to the nearest integer with midpoint-to-even, so
            // 2.5 becomes 2 and 3.5 becomes 4. Cable weight can therefore show a smaller value
            // than AppendWeightUnits would for the same input.
            value = Convert.ToInt32(num).ToString();
            return value + unit;
        }
        
        public bool IsImperial()
        {
            return _pdfGeneratorDataAccess.IsImperial();
        }

        public double GetHAngleUI(double arrayHAngle)
        {
            return _pdfGeneratorDataAccess.GetHAngleUI(arrayHAngle);
        }
    }
}
