/*
 * Converts between ArraySizeCompensation records and Filter objects in both directions, carrying
 * only the gain and enabled flag across.
 */
using System;

namespace VenueSynthesisDataAccess.Acoustics
{
    public static class DtoConverter
    {
        public static PredictionDTO.Ucf.Filter ConvertToGALNELIXFilter(in PredictionDTO.Ucf.ArraySizeCompensation ascFilter)
        {
            // Sets only Gain, IsEnabled and FilterName "asc"; Type, Frequency and QOrSlope stay 0
            // and SystemGroupArrayId stays null.
            var galnelixFilter = new PredictionDTO.Ucf.Filter {Gain = ascFilter.DbValue, IsEnabled = Convert.ToBoolean(ascFilter.IsEnabled), FilterName = "asc"};
            return galnelixFilter;
        }
        public static PredictionDTO.Ucf.ArraySizeCompensation ConvertToAsc(string systemGroupArrayId, in PredictionDTO.Ucf.Filter paramValue)
        {
            return new PredictionDTO.Ucf.ArraySizeCompensation(systemGroupArrayId, paramValue.IsEnabled, paramValue.Gain);
        }
    }
}
