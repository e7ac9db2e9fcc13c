/*
 * Translates names and labels from the prediction model into integer codes. Speaker and system
 * names are looked up in a fixed table, frame and accessory names in a table built from the
 * Description attributes of Hardwares, array types by matching ArrayType descriptions, and
 * orientation and series by enum name parsing. Unknown input mostly comes back as 0, but
 * ConvertBoxTypes drops unknown names and a null key makes a dictionary lookup throw.
 */
using PredictionSystems;
using System.ComponentModel;
using Utilities;
using static Utilities.QrCodeEnums;

namespace PredictionQRCode.ConcreteImlementation
{
    public class QRCodeAdapter : Interfaces.IQRCodeAdapter
    {
        #region MemberVariables
        /// <summary>
        /// Fixed mapping from product or array name to code; keys are exact and case-sensitive, and
        /// "None" is 0, the same value a missing name yields.
        /// </summary>
        private readonly Dictionary<string, int> _SpeakerType;
        /// <summary>
        /// Hardware description mapped to its position among the Hardwares descriptions, filled
        /// once in the constructor.
        /// </summary>
        private readonly Dictionary<string, int> _hardwares;
        #endregion

        public QRCodeAdapter()
        {
            _hardwares = new Dictionary<string, int>();
            // Must run before any conversion reads _hardwares; a duplicate description would make
            // Add throw here.
            UpdateHardwares(_hardwares);

            _SpeakerType = new Dictionary<string, int>()
            {
               { "None", 0},

               { "VTX_V25", 1},
               { "VTX_V25_CS", 2},
               { "VTX_A12", 3},
               { "VTX_V20", 4},
               { "VTX_S28", 5},
               { "VTX_S25", 6},
               { "VTX_G28", 7},
               { "VT_4886", 8},
               { "VT_4883", 9},

               { "VTX_S28_C", 10},
               { "VTX_S25_C", 11},
               { "VTX_G28_C", 12},
               { "VTX_A12W", 13},
               { "VTX_V20BA", 14},
               { "VTX_A8", 15},
               { "VTX_B18", 16},
               { "VTX_B18_C", 17},
               { "VTX_B28", 18},
               { "VTX_B28_C", 19},

               { "VTX_A6", 20},
               { "VTX_B15", 21},
               { "VTX_B15_C", 22},
               { "VTX_B15G", 23},
               { "VTX_B15G_C", 24},
               { "SRX_906LA", 25},
               { "SRX_910LA", 26},
               { "SRX_918S", 27},
               { "SRX_918S_C", 28},
               { "SRX_928S", 29},

               { "SRX_928S_C", 30},
               { "VRX_928LA", 31},
               { "VRX_932LA-1", 32},
               { "VRX_932LAP", 33},
               { "VRX_915S", 34},
               { "VRX_918S", 35},
               { "VRX_918SP", 36},
               { "VTX_F12", 37},
               { "VTX_F15", 38},
               { "VTX_F3564", 39},

               { "VTX_F3595", 40},
               { "VTX_F18S", 41},
               { "AC_15", 42},
               { "AC_16", 43},
               { "AC_1826", 44},
               { "AC_1895", 45},
               { "AC_25", 46},
               { "AC_26", 47},
               { "AC_2826", 48},
               { "AC_2895", 49},
            
               { "SRX_915SF", 50},
               { "SRX_915SF_C", 51},
               { "SRX_918SF", 52},
               { "SRX_918SF_C", 53},
               { "SRX_915SF_RC", 54},
               { "SRX_915SF_RC_C", 55},
               { "SRX_918SF_RC", 56},
               { "SRX_918SF_RC_C", 57},
               { "SRX_915M", 58},
               { "SRX_912M", 59},
               { "SRX_922", 60},
               { "VTX_B35", 61},
               { "VTX_B35G", 62}
            };
        }

        #region "==DescriptionAttributes=="
        /// <summary>
        /// The parameter shares the field's name and receives the same dictionary. Each description
        /// gets its index in the list, so the first is 0 and the third is 2, meaning codes follow
        /// the order in which reflection returns the members.
        /// </summary>
        private void UpdateHardwares(Dictionary<string, int> _hardwares)
        {
            List<string> hardwareList = new DescriptionAttributes<Hardwares>().Descriptions.ToList();
            int i = 0;
            foreach(string hardware in hardwareList)
            {
                _hardwares.Add(hardware, i);
                i++;
            }
        }

        #endregion

        #region IQRCodeAdapter
        public int ConvertArrayType(string array)
        {
            return GetEnumValue<ArrayType>(array);

        }

        public int ConvertTopFrame(string frame)
        {
            int toFrame = 0;

            // Null, blank or unknown frame names all give 0.
            if (!string.IsNullOrWhiteSpace(frame) && _hardwares.ContainsKey(frame))
            {
                toFrame = _hardwares[frame];
            }

            return toFrame;
        }

        /// <summary>
        /// Unknown names are dropped rather than mapped, so the result can be shorter than the
        /// input and positions no longer line up: ["VTX_A12", "X", "VTX_V25"] gives [3, 1]. A null
        /// list gives an empty one.
        /// </summary>
        public List<int> ConvertBoxTypes(List<string> boxes)
        {
            List<int> convertedBoxes = new List<int>();
            foreach (string box in boxes ?? new List<string>())
            {
                if (_SpeakerType.ContainsKey(box))
                {
                    convertedBoxes.Add(_SpeakerType[box]);
                }
            }

            return convertedBoxes;
        }

        public int ConvertToSpeakerType(string productId)
        {
            // A missing name leaves convertedId at 0, the "None" code; a null name throws
            // ArgumentNullException.
            _SpeakerType.TryGetValue(productId, out int convertedId);

            return convertedId;
        }

        public int ConvertToSystemType(string arrayId)
        {
            _SpeakerType.TryGetValue(arrayId, out int convertedId);

            return convertedId;
        }

        /// <summary>
        /// Unlike ConvertTopFrame there is no blank check first, so a null name throws and an
        /// unknown one gives 0.
        /// </summary>
        public int ConvertToHardwareType(string accessoryName)
        {
            _hardwares.TryGetValue(accessoryName, out int convertedId);

            return convertedId;
        }

        public int ConvertToFrameOrientation(string orientation)
        {
            // TryParse matches enum names case-sensitively and also accepts numeric text; on
            // failure convertedId holds the enum default, cast to 0.
            Enum.TryParse(orientation, out Orientation convertedId);

            return (int)convertedId;
        }

        public int ConvertToSeriesType(string series)
        {
            Enum.TryParse(series, out ProductType convertedId);
            return (int)convertedId;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the numeric value of the first T member whose description equals value ignoring
        /// case; blank input, no match or an exception from EnumHelper gives defaultValue.
        /// </summary>
        private int GetEnumValue<T>(string value, int defaultValue = 0) where T : struct, Enum
        {
            var returnValue = defaultValue;

            if (!string.IsNullOrWhiteSpace(value) && typeof(T).IsEnum)
            {
                try
                {
                    foreach (object enumValue in Enum.GetValues(typeof(T)).Cast<T>())
                    {
                        var description = EnumHelper.GetEnumDescription<T>((T)enumValue);

                        if (string.Compare(description, value, true) == 0)
                        {
                            returnValue = Convert.ToInt32(enumValue);
                            break;
                        }
                    }
                }
                catch
                {
                    returnValue = defaultValue;
                }
            }

            return returnValue;
        }
        #endregion
    }

    /// <summary>
    /// Gathers each DescriptionAttribute on the public members of T and exposes their Description
    /// texts in the order found. For an enum these are the descriptions on its values; members
    /// without the attribute add nothing.
    /// </summary>
    public class DescriptionAttributes<T>
    {
        public List<string> Descriptions { get; set; }

        protected List<DescriptionAttribute> Attributes = new List<DescriptionAttribute>();

        public DescriptionAttributes()
        {
            RetrieveAttributes();
            Descriptions = Attributes.Select(x => x.Description).ToList();
        }

        private void RetrieveAttributes()
        {
            foreach (DescriptionAttribute attr in typeof(T).GetMembers()
              .SelectMany(member => member.GetCustomAttributes(typeof(DescriptionAttribute), true).Cast<DescriptionAttribute>()))
            {
                Attributes.Add(attr);
            }
        }
    }
}
