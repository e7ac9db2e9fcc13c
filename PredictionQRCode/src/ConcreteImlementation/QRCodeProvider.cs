/*
 * Gathers the values for a QR code describing an array or system group. It reads raw data through
 * a data-access object and turns much of it into numeric codes via an adapter, or into
 * invariant-culture strings. GetDataProvider must run first: it initializes the data access for a
 * mechanical id and system group array id, keeps the array configuration and panel list, and hands
 * back this same instance only on success. The getters then query the initialized data access, and
 * Dispose uninitializes it.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.QRCode;
using PredictionQRCode.Interfaces;
using PredictionQRCode.Models;
using PredictionSystems;
using System.Globalization;
using System.Text.RegularExpressions;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace PredictionQRCode.ConcreteImlementation
{
    public class QRCodeProvider : IQRCodeDataProvider, IDisposable, IQRCodeServiceProvider<string>
    {
        private readonly IQRCodeGeneratorDataAccess _qrCodeGeneratorDataAccess;
        private readonly IQRCodeAdapter _qRCodeAdapter;
        /// <summary>
        /// Set only by GetDataProvider. GetTopFrameType reads it to decide whether a top frame is
        /// reported at all.
        /// </summary>
        private Configuration _configuration;
        /// <summary>
        /// Set only by GetDataProvider. GetSpeakerDetails indexes it by speaker and accessory
        /// Index, so those indices must lie inside this list.
        /// </summary>
        private List<SuspendedOrGroundStackArrayPanelInfo> _panelInfo;

        /// <summary>
        /// Fixed version pair returned by GetVersion as 2.3; it is not read from the data access.
        /// </summary>
        private readonly int VERSION_MAJOR = 2;
        private readonly int VERSION_MINOR = 3;
        public QRCodeProvider(IQRCodeGeneratorDataAccess qrCodeGeneratorDataAccess, IQRCodeAdapter qRCodeAdapter)
        {
            _qrCodeGeneratorDataAccess = qrCodeGeneratorDataAccess;
            _qRCodeAdapter = qRCodeAdapter;
        }

        /// <summary>
        /// Returns null when panelInfo is null or when the data access fails to initialize, and in
        /// that case the stored configuration and panel list are left unchanged. The `as` cast
        /// falls back to an empty list when PanelInfo is not a List of
        /// SuspendedOrGroundStackArrayPanelInfo.
        /// </summary>
        public IQRCodeDataProvider GetDataProvider(string uniqueMechanicalId, string systemGroupArrayId, ArrayPanelInfo panelInfo,bool isSaveProject=false)
        {
            IQRCodeDataProvider rval = null;
            if (panelInfo != null)
            {
                if (_qrCodeGeneratorDataAccess.Initialize(uniqueMechanicalId, systemGroupArrayId,isSaveProject))
                {
                    _configuration = panelInfo.Configuration;
                    _panelInfo = panelInfo.PanelInfo as List<SuspendedOrGroundStackArrayPanelInfo> ?? new List<SuspendedOrGroundStackArrayPanelInfo>();
                    rval = this;
                }
            }
            return rval;
        }

        /// <summary>
        /// Yields an empty string in two cases: the system is not suspended, or the data access
        /// reports a span of exactly 0. Otherwise the value is widened to double, passed through
        /// TruncateValue and formatted with the invariant culture, so the decimal separator is a
        /// dot in every locale.
        /// </summary>
        public string GetArrayAttachmentSpan()
        {
            string span = string.Empty;
            if (IsSuspendedSystem())
            {
                float value = _qrCodeGeneratorDataAccess.GetArrayAttachmentSpan();
                if (value != 0f)
                {
                    span = Convert.ToString(((double)value).TruncateValue(), CultureInfo.InvariantCulture);
                }
            }
            return span;
        }
         public float GetArrayDepth()
        {
            return _qrCodeGeneratorDataAccess.GetArrayDepth();
        }

        /// <summary>
        /// A null load becomes an empty string. Any other value is formatted with the invariant
        /// culture, so 12.5f becomes "12.5".
        /// </summary>
        public string GetArrayFrontPointLoad()
        {
            float? value = _qrCodeGeneratorDataAccess.GetArrayFrontPointLoadNullable();
            if (value == null)
            {
                return string.Empty;
            }
            return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
        }

        public float GetArrayHeight()
        {
            return _qrCodeGeneratorDataAccess.GetArrayHeight();
        }
        public string GetArrayLength()
        {
            return _qrCodeGeneratorDataAccess.GetArrayLength();
        }

        public string GetMeldavelArrayLength()
        {
            return _qrCodeGeneratorDataAccess.GetMeldavelArrayLength();
        }

        /// <summary>
        /// Same null-to-empty rule and invariant formatting as the front point load.
        /// </summary>
        public string GetArrayRearPointLoad()
        {
            float? value = _qrCodeGeneratorDataAccess.GetArrayRearPointLoadNullable();
            if (value == null)
            {
                return string.Empty;
            }
            return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
        }

        public float GetArrayTotalWeight()
        {
            return _qrCodeGeneratorDataAccess.GetArrayTotalWeight();
        }

        public float GetLoadLimit()
        {
            return _qrCodeGeneratorDataAccess.GetLoadLimit();
        }

        /// <summary>
        /// The next several getters pass raw data-access values through the adapter to get the
        /// integer codes used in the QR data.
        /// </summary>
        public int GetArrayType()
        {
            return _qRCodeAdapter.ConvertArrayType(_qrCodeGeneratorDataAccess.GetArrayType());
        }
        /// <summary>
        /// The bottom frame goes through the same ConvertTopFrame mapping that GetTopFrameType
        /// uses.
        /// </summary>
        public int GetBottomFrameType()
        {
            return _qRCodeAdapter.ConvertTopFrame(_qrCodeGeneratorDataAccess.GetBottomFrameType());
        }
        public List<int> GetBoxTypes()
        {
            return _qRCodeAdapter.ConvertBoxTypes(_qrCodeGeneratorDataAccess.GetBoxTypes());
        }
        public float GetCableWeight()
        {
            return _qrCodeGeneratorDataAccess.GetCableWeight();
        }
        public int GetFrameOrientation()
        {
            return _qRCodeAdapter.ConvertToFrameOrientation(_qrCodeGeneratorDataAccess.GetFrameOrientation());
        }
        public string GetFrontAttachmentPoint()
        {
            return _qrCodeGeneratorDataAccess.GetFrontAttachmentPoint();
        }
        public List<string> GetPinPositions()
        {
            return _qrCodeGeneratorDataAccess.GetPinPositions();
        }
        public string GetProjectLocation()
        {
            return _qrCodeGeneratorDataAccess.GetProjectLocation();
        }
        public string GetRearAttachmentPoint()
        {
            return _qrCodeGeneratorDataAccess.GetRearAttachmentPoint();
        }
        public string GetPickupPoint()
        {
            return _qrCodeGeneratorDataAccess.GetPickupPoint();
        }
        /// <summary>
        /// Here the orientation conversion is done by the data access itself, not by the adapter.
        /// </summary>
        public int GetExtBarOrientation()
        {
            return _qrCodeGeneratorDataAccess.ConvertToArrayLinkOrientation(_qrCodeGeneratorDataAccess.GetExtensionBarLocation());
        }
        /// <summary>
        /// Only the Bumper suspension mode is reported, as its integer value in text. Every other
        /// mode gives an empty string.
        /// </summary>
        public string GetSuspensionMode()
        {
            int mode = _qrCodeGeneratorDataAccess.GetSuspensionMode();
            return !mode.Equals((int)SuspensionMode.Bumper) ? string.Empty : Convert.ToString(mode);
        }
        public int GetSuspensionPointType()
        {
            return _qrCodeGeneratorDataAccess.GetSuspensionPointType();
        }
        public double GetTopBoxVAngle()
        {
            return _qrCodeGeneratorDataAccess.GetTopBoxVAngle();
        }

        /// <summary>
        /// For configurations other than Full, Normal and Double, an empty string still reaches
        /// ConvertTopFrame, so the returned code is whatever the adapter maps empty input to.
        /// </summary>
        public int GetTopFrameType()
        {
            string topFrame = string.Empty;
            //If the array configuration is full or normal or Double , then QR code sends the top frame type.
            if (_configuration == Configuration.Full || _configuration == Configuration.Normal || _configuration == Configuration.Double)
            {
                topFrame = _qrCodeGeneratorDataAccess.GetTopFrame();
            }
            return _qRCodeAdapter.ConvertTopFrame(topFrame);
        }
  
        public QRVersion GetVersion()
        {
            return new QRVersion(VERSION_MAJOR, VERSION_MINOR);
        }

        /// <summary>
        /// Takes the first space-separated word of the series name and strips every digit before
        /// mapping it. For example, "AB12 X" gives "AB12" and then "AB". Split always returns at
        /// least one element, so firstSeries is never null here.
        /// </summary>
        public string GetSeriesType()
        {
            var series = _qrCodeGeneratorDataAccess.GetSeriesType();
            var firstSeries = series.Split(' ').FirstOrDefault();
            string pattern = @"\d";
            var extractedString = Regex.Replace(firstSeries, pattern, "");
            return Convert.ToString(_qRCodeAdapter.ConvertToSeriesType(extractedString));
        }

        /// <summary>
        /// Pairs with the Initialize call in GetDataProvider.
        /// </summary>
        public void Dispose()
        {
            _qrCodeGeneratorDataAccess.Uninitialize();
        }

        public string GetMinPullBackLoad()
        {
            double value = _qrCodeGeneratorDataAccess.GetMinPullBackLoad();
            // -1 marks no pull-back load and maps to an empty string. Like the span, this uses
            // the invariant culture.
            if (value != -1)
            {
                // The -1 check is an exact floating-point comparison, so only a value stored as
                // exactly -1 counts as no load.
                return Convert.ToString(value.TruncateValue(), CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the flag as text rather than a bool: -1 gives an empty string, and any other
        /// value gives its digits, for example 1 gives "1".
        /// </summary>
        public string HasPullBack()
        {
            int value = _qrCodeGeneratorDataAccess.HasPullBack();
            if (value != -1)
            {
                return Convert.ToString(value);
            }
            return string.Empty;
        }

        public string GetGroupName()
        {
            return _qrCodeGeneratorDataAccess.GetGroupName();
        }

        public int GetArrayCount()
        {
            return _qrCodeGeneratorDataAccess.GetArrayCount();
        }

        public int GetSpeakerCount()
        {
            return _qrCodeGeneratorDataAccess.GetSpeakerCount();
        }

        public int GetAccessoryCount()
        {
            return _qrCodeGeneratorDataAccess.GetAccessoryCount();
        }
        public List<LoudSpeakerDTO> GetArrayDetails()
        {
            return _qrCodeGeneratorDataAccess.GetArrayDetails();
        }

        public SystemGroupDTO GetSystemGroupDetails()
        {
            return _qrCodeGeneratorDataAccess.GetSystemGroupDetails();
        }

        public double GetVAngle()
        {
            return _qrCodeGeneratorDataAccess.GetVAngle();
        }

        /// <summary>
        /// Pin availability is read once, before the loop, and applies to every speaker. The
        /// speaker and accessory DTOs returned by the data access are changed in place, and the
        /// same speaker list is returned.
        /// </summary>
        public List<QRCodeSpeakerDTO> GetSpeakerDetails(out List<QRCodeAccessoryDTO> accessories)
        {
            bool isAvailable = IsPinPositionAvailable();
            var speakers = _qrCodeGeneratorDataAccess.GetSpeakerAndAccessoryDetails(out accessories);
            foreach (var speaker in speakers)
            {
                // Replaces the stored speaker type name with the adapter's numeric code, written
                // as text.
                speaker.Type = Convert.ToString(_qRCodeAdapter.ConvertToSpeakerType(speaker.Type));
                // Uses the panel's pin position when pins are available, and otherwise "0". This
                // requires speaker.Index to be a valid position in _panelInfo.
                speaker.Angle = isAvailable ? _panelInfo![speaker.Index].PinPosition : "0";
            }
            foreach (var accessory in accessories)
            {
                // Each accessory's name is overwritten with a hardware code. The code is derived
                // from the SpeakerType of the panel at the accessory's Index, not from the
                // accessory's own data.
                accessory.Name = Convert.ToString(_qRCodeAdapter.ConvertToHardwareType(_panelInfo![accessory.Index].SpeakerType ));
            }
            return speakers;
        }
        public string GetExtBarPosition()
        {
            return _qrCodeGeneratorDataAccess.GetExtensionBarPosition();
        }

        /// <summary>
        /// The position value is mapped with the same speaker-type conversion used for speakers in
        /// GetSpeakerDetails.
        /// </summary>
        public string GetPositionType(string uniqueMechanicalId)
        {
            var position = _qrCodeGeneratorDataAccess.GetPositionType(uniqueMechanicalId);
            return Convert.ToString(_qRCodeAdapter.ConvertToSpeakerType(position));
        }

        public List<CabinetOrientationMELDAVELModel> GetCabinetsOrientationForMELDAVEL(string uniqueMechanicalId)
        {
            return _qrCodeGeneratorDataAccess.GetCabinetsOrientationForMELDAVEL(uniqueMechanicalId);
        }

        public string GetSpacing()
        {
            return _qrCodeGeneratorDataAccess.GetSpacing();
        }
        public string GetSpacingMethod()
        {
            return _qrCodeGeneratorDataAccess.GetSpacingMethod();
        }
        public bool IsLayoutAuto()
        {
            return _qrCodeGeneratorDataAccess.IsLayoutAuto();
        }
        public bool IsSuspendedSystem()
        {
            return _qrCodeGeneratorDataAccess.IsSuspendedSystem();
        }
        public bool IsPinPositionAvailable()
        {
            return _qrCodeGeneratorDataAccess.IsPinPositionAvailable();
        }
        public int GetGroupId()
        {
            return _qrCodeGeneratorDataAccess.GetGroupId();
        }
        /// <summary>
        /// The system id from the data access is turned into a system-type code by the adapter.
        /// </summary>
        public int GetSystemType()
        {
            return _qRCodeAdapter.ConvertToSystemType(_qrCodeGeneratorDataAccess.GetSystemId());
        }
        /// <summary>
        /// Passes the array's horizontal angle to the data access, which returns the angle value
        /// for the UI.
        /// </summary>
        public double GetHAngleUI(double arrayHAngle)
        {
            return _qrCodeGeneratorDataAccess.GetHAngleUI(arrayHAngle);
        }
        public double GetBottomBoxVAngle()
        {
            return _qrCodeGeneratorDataAccess.GetBottomBoxVAngle();
        }
        public int GetHornOrientation()
        {
            return _qrCodeGeneratorDataAccess.GetHornOrientation();
        }
        public string GetSystemGroupColor()
        {
            return _qrCodeGeneratorDataAccess.GetSystemGroupColor();
        }
        public string GetAuthor()
        {
            return _qrCodeGeneratorDataAccess.GetAuthor();
        }
        public string GetCreatedDate()
        {
            return _qrCodeGeneratorDataAccess.GetCreatedDate();
        }
        public string GetDescription()
        {
            return _qrCodeGeneratorDataAccess.GetDescription();
        }
        public string GetProjectName()
        {
            return _qrCodeGeneratorDataAccess.GetProjectName();
        }
    }
}
