/*
 * Wraps one parameter value kept in a fixed stored _FormatControl and converts it on every read
 * and write between that format and the one the caller asks for, using a min..max range to
 * normalize and denormalize through MathHelper. CASData holds the conversion tables, and the
 * subclasses each change single steps. CASDataWithUnit appends a unit to numeric text,
 * FrequencyData shows and parses kilohertz and bumps on a log scale, FilterTypeData limits the
 * formats it accepts, and MasterResetData compares values as integers. Writers get UPDATED or
 * NO_CHANGE back, depending on how the new stored object compares with the old one.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CommonSgfEnums;

namespace Utilities
{
    /// <summary>
    /// Adds a unit suffix to text reads of a numeric stored value; any other stored format or
    /// destination comes back exactly as the base conversion produced it.
    /// </summary>
    public class CASDataWithUnit : CASData
    {
        /// <summary>
        /// Suffix text for this instance, set once by the constructor and written after a single
        /// space.
        /// </summary>
        protected string unit;

        public CASDataWithUnit(object value, _FormatControl format, string unit) : base(value, format)
        {
            this.unit = unit;
        }

        public override bool GetValue(_FormatControl destinationFormat, ref object value, int? precision, double min = 0, double max = 1, string className = "")
        {
            if (base.GetValue(destinationFormat, ref value, precision, min, max, className))
            {
                if (destinationFormat == _FormatControl.STRING)
                {
                    if (this._format == _FormatControl.NUMBER || this._format == _FormatControl.INTEGER)
                    {
                        // Example: an INTEGER value 12 with unit dB reads as "12 dB", and a NUMBER
                        // value 3 reads as "3.0 dB" because the base formats numbers with one
                        // decimal.
                        value = value?.ToString() + " " + unit;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Filter selector value that can only be read as STRING or NUMBER; any other destination
    /// returns false rather than throwing, and bumping always throws.
    /// </summary>
    public class FilterTypeData : CASData
    {
        public FilterTypeData(object value, _FormatControl format) : base(value, format)
        { }

        public override bool BumpValue(int bumpValue, double step, double min = 0, double max = 1)
        {
            throw new Exception("Bump not supported");
        }

        public override bool GetValue(_FormatControl destinationFormat, ref object value, int? precision = null, double min = 0, double max = 1, string className = "")
        {
            if (destinationFormat == _FormatControl.STRING || destinationFormat == _FormatControl.NUMBER)
            {
                // The caller's precision is dropped, so the base applies
                // CASConstants.DEFAULT_PRECISION wherever it rounds.
                return base.GetValue(destinationFormat, ref value, null, min, max, className);
            }
            return false;
        }

        public override _SetStatus SetValue(_FormatControl incomingFormat, object value, double min = 0, double max = 1, string _class = "")
        {
            if (incomingFormat == _FormatControl.NUMBER)
            {
                return base.SetValue(incomingFormat, value, min, max, _class);
            }
            else if (incomingFormat == _FormatControl.STRING)
            {
                // A one-character string keeps the caller's range and class; a longer one is
                // written with range 0..1 and an empty class, so the base never takes its
                // CLASS_ENUM branch for it and, for a numeric stored format, clamps the parsed
                // number into 0..1.
                if (value.ToString().Length == 1)
                {
                    return base.SetValue(incomingFormat, value, min, max, _class);
                }
                else
                {
                    return base.SetValue(incomingFormat, value, 0, 1, "");
                }
            }
            // INTEGER and NORMALIZED input are refused with FAILED instead of being converted.
            return _SetStatus.FAILED;
        }

        public override object GetValue()
        {
            return base.GetValue();
        }
    }

    /// <summary>
    /// Reset flag whose SetValue ignores format, range and class: it stores the incoming object
    /// unchanged whenever its integer value differs, and reads always return an int.
    /// </summary>
    public class MasterResetData : CASData
    {
        public MasterResetData(object value, _FormatControl format) : base(value, format)
        { }

        public override _SetStatus SetValue(_FormatControl incomingFormat, object value, double min = 0, double max = 1, string _class = "")
        {
            // Both sides go through Convert.ToInt32, so "1" and 1 count as equal and a null stored
            // value counts as 0; a string that is not an integer throws FormatException.
            if (Convert.ToInt32(_value) != Convert.ToInt32(value))
            {
                _value = value;
                return _SetStatus.UPDATED;
            }
            return _SetStatus.NO_CHANGE;
        }

        public override object GetValue()
        {
            return Convert.ToInt32(_value);
        }
    }

    /// <summary>
    /// Frequency kept as whole hertz in INTEGER form with unit Hz; text reads of 1000 Hz and above
    /// are shown in kilohertz.
    /// </summary>
    public class FrequencyData : CASDataWithUnit
    {
        const string si_prefix = "k";
        const int si_prefix_multiplier = 1000;

        const _FormatControl IntForFrequency = _FormatControl.INTEGER;

        public FrequencyData(object value) : base(value, _FormatControl.INTEGER, "Hz")
        { }

        public override bool GetValue(_FormatControl destinationFormat, ref object value, int? precision, double min = 0, double max = 1, string className = "")
        {
            if (destinationFormat == _FormatControl.STRING)
            {
                // Example: 1500 gives 1.5, formatted "1.50" and shown as "1.50 kHz"; 12345 gives
                // "12.35", cut to four characters as "12.3 kHz".
                double output = Convert.ToInt32(_value) / (double)si_prefix_multiplier;
                if (output >= 1)
                {
                    string truncated = output.ToString("#0.00", CultureInfo.InvariantCulture);
                    value = truncated.Substring(0, Math.Min(truncated.Length, 4)) + " " + si_prefix + unit;
                    return true;
                }
            }
            // Values under 1000 Hz and every non-STRING destination fall through to the unit-aware
            // base read, so 999 reads as "999 Hz".
            return base.GetValue(destinationFormat, ref value, 0, min, max, className);
        }

        public override _SetStatus SetValue(_FormatControl incomingFormat, object value, double min = 0, double max = 1, string _class = "")
        {
            // Any text containing "k" is taken as kilohertz: everything but digits, dot and minus
            // is stripped, the number is multiplied by 1000 and truncated, so "2.5 kHz" becomes
            // 2500, which the base then clamps to min..max as an INTEGER input.
            if (incomingFormat == _FormatControl.STRING && value.ToString().Contains(si_prefix))
            {
                // Text containing "k" but no digits strips to an empty string, and double.Parse
                // then throws FormatException to the caller.
                int intVal = (int)(double.Parse(Regex.Replace(value.ToString(), "[^0-9.-]", ""), CultureInfo.InvariantCulture) * si_prefix_multiplier);
                return base.SetValue(IntForFrequency, intVal, min, max, _class);
            }
            // Text without "k", such as "800 Hz", is parsed by the base, which also strips the
            // unit before clamping.
            return base.SetValue(incomingFormat, value, min, max, _class);
        }

        public override bool BumpValue(int bumpValue, double step, double min = 0, double max = 1)
        {
            // Bumps on a logarithmic scale and ignores step: each unit of bumpValue adds 0.1 to
            // log10 of the frequency, about a 26 percent change, so 1000 Hz bumped by +1 becomes
            // 10^3.1, clamped and truncated to 1258. Callers must pass the real range, since with
            // the default 0..1 the result clamps to at most 1; a stored 0 yields 10 to the power
            // of negative infinity, which is 0, before clamping.
            var logVal = Math.Log10(Convert.ToInt64(_value));
            var step_delta = bumpValue * 0.1;
            var sum_logVal = logVal + step_delta;
            var num_in_pow_10_mode = (int)MathHelper.Clamp(min, Math.Pow(10, sum_logVal), max);
            _value = num_in_pow_10_mode;
            return true;
        }
    }
    /// <summary>
    /// Gain value whose numeric text reads end in " dB".
    /// </summary>
    public class GainData : CASDataWithUnit
    {
        public GainData(object value, _FormatControl format) : base(value, format, "dB")
        { }
    }

    public class SlopeData : CASDataWithUnit
    {
        public SlopeData(object value, _FormatControl format) : base(value, format, "dB/Oct")
        { }
    }

    /// <summary>
    /// Numeric text reads end in " Q", so a NUMBER value 0.7 reads as "0.7 Q".
    /// </summary>
    public class QData : CASDataWithUnit
    {
        public QData(object value, _FormatControl format) : base(value, format, "Q")
        { }
    }

    /// <summary>
    /// Base parameter value: every read and write switches on the stored format and on the format
    /// the caller names, and each pair not listed throws.
    /// </summary>
    public class CASData : ICloneable
    {
        /// <summary>
        /// Class name marking enum-valued parameters; when passed, integer codes are kept or read
        /// as they are instead of being parsed or clamped as numbers.
        /// </summary>
        private const string CLASS_ENUM = "talvitra.common.enum";

        protected object _value;
        /// <summary>
        /// Stored format chosen by the constructor; SetValue converts incoming values into it and
        /// never changes it.
        /// </summary>
        protected _FormatControl _format;

        public CASData(object value, _FormatControl format)
        {
            this._format = format;
            this._value = value;
        }

        public _FormatControl GetOriginalFormat() { return this._format; }

        public virtual object GetValue()
        {
            return _value;
        }
       
        /// <summary>
        /// Writes the converted value into value and returns true, or throws for a stored or
        /// destination format the tables do not list; min..max is the real range behind normalized
        /// values.
        /// </summary>
        public virtual bool GetValue(_FormatControl destinationFormat, ref object value, int? precision = null, double min = 0, double max = 1, string className = "")
        {
            switch (destinationFormat)
            {
                case _FormatControl.NUMBER:
                    switch (_format)
                    {
                        case _FormatControl.INTEGER:
                            value = Convert.ToInt64(_value);
                            break;
                        case _FormatControl.NORMALIZED:
                            // Example: stored 0.25 with min 20 and max 100 reads as 20 + 80 × 0.25
                            // = 40, rounded to the precision.
                            value = MathHelper.GetDeNormalizedValue(Convert.ToDouble(_value), min, max, precision == null ? CASConstants.DEFAULT_PRECISION : precision.Value);
                            break;
                        case _FormatControl.STRING:
                            if (className == CLASS_ENUM) {
                                value = Convert.ToInt32(_value);
                            }
                            else {
                                // Non-enum text is parsed leniently, so "-3.5 dB" reads as -3.5
                                // and unparsable text reads as min.
                                value = GetNumberFromAStringOrDefaultToMin(_value.ToString(), min);
                            }
                            break;
                        case _FormatControl.NUMBER:
                            value = Math.Round(Convert.ToDouble(_value), precision == null ? CASConstants.DEFAULT_PRECISION : precision.Value);
                            break;
                        default:
                            {
                                throw new Exception("Conversion From : " + _format.ToString() + " To : " + destinationFormat.ToString() + " is not supported. ");
                            }
                    }
                    break;
                case _FormatControl.NORMALIZED:
                    double inputVal = min;
                    switch (_format)
                    {
                        case _FormatControl.NORMALIZED:
                        case _FormatControl.NUMBER:
                            inputVal = Convert.ToDouble(_value);
                            break;
                        case _FormatControl.INTEGER:
                            inputVal = Convert.ToInt64(_value);
                            break;
                        case _FormatControl.STRING:
                            inputVal = GetNumberFromAStringOrDefaultToMin(_value.ToString(), min);
                            break;
                        default:
                            {
                                throw new Exception("Conversion From : " + _format.ToString() + " To : " + destinationFormat.ToString() + " is not supported. ");
                            }
                    }
                    // GetNormalizedValue clamps into min..max first, so the result stays in 0..1;
                    // 60 with range 20..100 gives 0.5.
                    value = MathHelper.GetNormalizedValue(inputVal, min, max);
                    break;
                case _FormatControl.STRING:
                    switch (_format)
                    {
                        // Rounds to the precision before formatting, so 3.14159 with precision 2
                        // becomes 3.14 and then shows as "3.1".
                        case _FormatControl.NUMBER:
                            // The format string always shows one decimal and uses the invariant
                            // culture, so the separator is always a dot.
                            value = ((decimal)Math.Round(Convert.ToSingle(_value), precision == null ? CASConstants.DEFAULT_PRECISION : precision ?? default(int))).ToString("#0.0", CultureInfo.InvariantCulture);
                            break;
                        case _FormatControl.INTEGER:
                            value = Convert.ToInt32(_value).ToString();
                            break;
                        case _FormatControl.NORMALIZED:
                            // Unlike the NUMBER case, this double is turned into text with the
                            // current culture and no fixed decimal count.
                            value = MathHelper.GetDeNormalizedValue(Convert.ToDouble(_value), min, max, precision == null ? CASConstants.DEFAULT_PRECISION : precision.Value).ToString();
                            break;
                        case _FormatControl.STRING:
                            if (className == CLASS_ENUM)
                            {
                                var intValue = Convert.ToInt32(_value);
                                // The integer code is cast to EQFilterType and shown through that
                                // enum's description.
                                value = ((EQFilterType)intValue).GetEnumDescription();
                            }
                            else
                            {
                                value = _value.ToString();
                            }
                            break;
                        default:
                            {
                                throw new Exception("Conversion From : " + _format.ToString() + " To : " + destinationFormat.ToString() + " is not supported. ");
                            }
                    }
                    break;
                default:
                    {
                        throw new Exception("Conversion From : " + _format.ToString() + " To : " + destinationFormat.ToString() + " is not supported. ");
                    }
            }
            return true;
        }

        /// <summary>
        /// Converts value into the stored format, clamping to min..max on most paths, and reports
        /// UPDATED or NO_CHANGE; unsupported pairs throw and leave _value as it was.
        /// </summary>
        public virtual _SetStatus SetValue(_FormatControl incomingFormat, object value, double min = 0, double max = 1, string _class = "")
        {
            // An empty string is ignored without touching _value; a null value throws
            // NullReferenceException at GetType.
            if (value.GetType() == typeof(string) && value.ToString().Length <= 0)
            {
                return _SetStatus.NO_CHANGE;
            }

            // Kept to tell UPDATED from NO_CHANGE after the switch replaces _value.
            Object _oldValue = _value;

            switch (_format)
            {
                case _FormatControl.NORMALIZED:
                    switch (incomingFormat)
                    {
                        case _FormatControl.NUMBER:
                            // Example: NUMBER 60 with range 20..100 is stored as 0.5.
                            _value = MathHelper.GetNormalizedValue(Convert.ToDouble(value), min, max,null);
                            break;
                        case _FormatControl.STRING:
                            // Parsed with the current culture and no stripping, unlike the other
                            // text paths, so "5 dB" throws FormatException here.
                            _value = MathHelper.GetNormalizedValue(double.Parse(value.ToString()), min, max);
                            break;
                        case _FormatControl.NORMALIZED:
                            _value = MathHelper.Clamp(min, Convert.ToDouble(value), max);
                            break;
                        default:
                            {
                                throw new Exception("Conversion From : " + incomingFormat.ToString() + " To : " + _format.ToString() + " is not supported. ");
                            }
                    }
                    break;
                case _FormatControl.NUMBER:
                    switch (incomingFormat)
                    {
                        case _FormatControl.NORMALIZED:
                            // Not clamped: a normalized 1.5 with range 0..10 is stored as 15.
                            _value = MathHelper.GetDeNormalizedValue(Convert.ToDouble(value), min, max);
                            break;
                        case _FormatControl.STRING:
                            _value = MathHelper.Clamp(min, GetNumberFromAStringOrDefaultToMin(value.ToString(), min), max);
                            break;
                        case _FormatControl.INTEGER:
                            _value = MathHelper.Clamp(min, Convert.ToInt64(value), max);
                            break;
                        case _FormatControl.NUMBER:
                            // Enum codes are stored as the incoming object with no range applied.
                            if (_class == CLASS_ENUM)
                            {
                                _value = value;
                            }
                            else
                            {
                                _value = MathHelper.Clamp(min, Convert.ToDouble(value), max);
                            }
                            break;
                        default:
                            {
                                throw new Exception("Conversion From : " + incomingFormat.ToString() + " To : " + _format.ToString() + " is not supported. ");
                            }
                    }
                    break;
                case _FormatControl.INTEGER:
                    switch (incomingFormat)
                    {
                        case _FormatControl.NORMALIZED:
                            // The cast truncates: 0.33 with range 0..10 gives 3.3 and stores 3.
                            _value = (int)MathHelper.GetDeNormalizedValue(Convert.ToDouble(value), min, max);
                            break;
                        case _FormatControl.STRING:
                            _value = (int)MathHelper.Clamp(min, GetNumberFromAStringOrDefaultToMin(value.ToString(), min), max);
                            break;
                        case _FormatControl.NUMBER:
                        case _FormatControl.INTEGER:
                            // Convert.ToInt64 rounds a fractional input to the nearest integer
                            // with ties to even, so 2.5 stores 2 and 3.5 stores 4, before
                            // clamping.
                            _value = (int) MathHelper.Clamp(min, Convert.ToInt64(value), max);
                            break;
                        default:
                            {
                                throw new Exception("Conversion From : " + incomingFormat.ToString() + " To : " + _format.ToString() + " is not supported. ");
                            }
                    }
                    break;
                case _FormatControl.STRING:
                    switch (incomingFormat)
                    {
                        case _FormatControl.NUMBER:
                            if (_class == CLASS_ENUM)
                            {
                                _value = value;
                            }
                            else
                            {
                                // Stored as text rounded to two decimals with the current culture.
                                _value = (Math.Round(MathHelper.Clamp(min, Convert.ToDouble(value), max), 2)).ToString();
                            }
                            break;
                        case _FormatControl.INTEGER:
                            _value = ((int)(MathHelper.Clamp(min, Convert.ToInt64(value), max))).ToString();
                            break;
                        case _FormatControl.STRING:
                            if (_class == CLASS_ENUM)
                            {
                                _value = value;
                            }
                            else
                            {
                                _value = value.ToString();
                            }
                            break;
                        case _FormatControl.NORMALIZED:
                            // The denormalized result is neither clamped nor rounded before
                            // becoming text.
                            _value = MathHelper.GetDeNormalizedValue(Convert.ToDouble(value), min, max).ToString();
                            break;
                        default:
                            {
                                throw new Exception("Conversion From : " + incomingFormat.ToString() + " To : " + _format.ToString() + " is not supported. ");
                            }
                    }
                    break;
            }
            // Equals compares boxed types as well as values, so an int 5 replacing a long 5
            // reports UPDATED; a previously null value always reports UPDATED.
            if (_oldValue == null)
            {
                return _SetStatus.UPDATED;
            }
            if (_oldValue.Equals(_value) == false)
            {
                return _SetStatus.UPDATED;
            }
            return _SetStatus.NO_CHANGE;
        }

        /// <summary>
        /// Moves the value by bumpValue × step in real units, then clamps; a NUMBER value 5 bumped
        /// by 2 with step 0.5 becomes 6. STRING values throw.
        /// </summary>
        public virtual bool BumpValue(int bumpValue, double step, double min = 0, double max = 1)
        {
            double sum = 0;
            var delta = bumpValue * step;
            switch (_format)
            {
                case _FormatControl.NORMALIZED:
                    // The unboxing cast needs _value to be a boxed double; an int or float stored
                    // here throws InvalidCastException.
                    double deNormal = min + (max - min) * (double) _value;
                    sum = deNormal + delta;
                    _value = MathHelper.GetNormalizedValue(sum, min, max);
                    break;
                case _FormatControl.NUMBER:
                    sum = Convert.ToDouble(_value) + delta;
                    _value = MathHelper.Clamp(min, sum, max);
                    break;
                case _FormatControl.INTEGER:
                    // A fractional delta is truncated after clamping: 5 plus 0.6 stores 5.
                    sum = Convert.ToInt64(_value) + delta;
                    _value = (int)MathHelper.Clamp(min, sum, max);
                    break;
                default:
                    {
                        throw new Exception("Bump not supported for type : " + _format.ToString());
                    }
            }
            return true;
        }

        /// <summary>
        /// Keeps only digits, dots and minus signs and parses with the invariant culture; "2 kHz"
        /// gives 2, while text such as "1-2" or text with no digits fails to parse and returns min.
        /// </summary>
        private double GetNumberFromAStringOrDefaultToMin(string numericalText, double min)
        {
            try
            {
                string numberOnly = new string(numericalText.ToString().Where(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
                return Double.Parse(numberOnly.ToString(), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return min;
            }
        }

        /// <summary>
        /// MemberwiseClone keeps the runtime subclass and copies _format, the _value reference and,
        /// for unit subclasses, the unit.
        /// </summary>
        public object Clone()
        {
            return (CASData)this.MemberwiseClone();
        }
    }
}
