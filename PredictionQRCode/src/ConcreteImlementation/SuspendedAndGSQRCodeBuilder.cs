/*
 * Builds one QR payload string from an IQRCodeDataProvider by running 37 private field getters in
 * a fixed sequence. The constructor finds the getters by reflection through
 * QRCodeDescrptionAttribute, compiles each into a delegate bound to this instance, and stores them
 * ordered by sequence number. Build stores the provider in a field, invokes every delegate in that
 * order, and passes the results to QRCodeUtility.FormString. The getters read the stored provider
 * only when their delegates run, so it must be set first. Several getters build nested lists with
 * FormString before returning their field.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.QRCode;
using PredictionQRCode.Interfaces;
using PredictionQRCode.Models;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Utilities;

namespace PredictionQRCode.ConcreteImlementation
{
    public class SuspendedAndGSQRCodeBuilder : IQRCodeBuilder
    {
        #region Constants

        /// <summary>
        /// These field descriptions are used as template dictionary keys and must be distinct,
        /// because ToDictionary rejects duplicate keys; Build emits only the values, so these texts
        /// never appear in the QR string.
        /// </summary>
        private const string VERSION = "Version";
        private const string ECC = "Ecc";
        private const string GROUP_NUMBER = "GroupNumber";
        private const string TOTAL_GROUPS = "TotalGroups";
        private const string PROJECT_NAME = "ProjectName";
        private const string PROJECT_LOCATION = "ProjectLocation";
        private const string AUTHOR = "Author";
        private const string DATE = "Date";
        private const string DESCRIPTION = "Description";
        private const string GROUP_ID = "GroupID";
        private const string GROUP_NAME = "GroupName";
        private const string ARRAY_TYPE = "ArrayType";
        private const string PRODUCT_TYPE = "ProductType";
        private const string SYSTEM_TYPE = "SystemType";
        private const string ARRAY_COUNT = "ArrayCount";
        private const string SPEAKER_COUNT = "SpeakerCount";
        private const string ACCESSORY_COUNT = "AccessoryCount";
        private const string SYSTEM_GROUP_COLOR = "SystemGroupColor";
        private const string GROUPPOSITIONS = "GroupPositions";
        private const string LENGTH = "Length";
        private const string SPACING = "Spacing";
        private const string ARRAY_DETAILS = "ArrayDetails";
        private const string SPEAKER_DETAILS = "SpeakerDetails";
        private const string ARRAY_STATICS = "ArrayStatics";
        private const string SUSPENSION_MODE = "SuspensionMode";
        private const string SUSPENSION_TYPE = "SuspensionPoint";
        private const string CABLE_WEIGHT = "CableWeight";
        private const string TOP_FRAME_TYPE = "TopFrameType";
        private const string BOTTOM_FRAME_TYPE = "BottomFrameType";
        private const string FRAME_ORIENTATION = "FrameOrientation";
        private const string EXTENSION_BAR_LOCATION = "ExtensionBarLocation";
        private const string EXTENSION_BAR_Position = "ExtensionBarPosition";
        private const string FRONT_ATTACHMENT_POINT = "FrontPointPosition";
        private const string REAR_ATTACHMENT_POINT = "RearPointPosition";
        private const string PICKUP_POINT = "PickupPoint";
        private const string PULL_BACK_OPTION = "PullBackOption";
        private const string MIN_PULL_BACK_LOAD = "MinPullBackLoad";

        #endregion

        /// <summary>
        /// Maps each field description to a compiled delegate for its getter; it is built once per
        /// instance and enumerated by Build to produce the fields.
        /// </summary>
        private readonly Dictionary<string, Func<string>> QRBuilderTemplate;
        /// <summary>
        /// Holds the provider for the current Build call; every call replaces it, and all getters
        /// read it at invocation time, so the getters only work while Build is running.
        /// </summary>
        private IQRCodeDataProvider dataProvider;

        public SuspendedAndGSQRCodeBuilder()
        {
            // Reflection and expression compilation happen once here, so repeated Build calls only
            // invoke the cached delegates.
            this.QRBuilderTemplate = InitializeQRBuilderTemplate();
        }

        /// <summary>
        /// Returns String containing all parameters for QR Code generation for Suspended and GS products
        /// </summary>
        /// <param name="dataProvider">Data provider encapsulating all the methods producing information for QR Code</param>
        /// <returns>String containing data for QR Code</returns>
        public string Build(IQRCodeDataProvider dataProvider)
        {
            // Data provider null?
            this.dataProvider = dataProvider ?? throw new ArgumentNullException("QRCodeDataProvider", "QR Code Data Provider cannot be NULL");
            string qrCode = string.Empty;
            
            // Any exception from any getter or from FormString yields an empty string rather than
            // a partial payload, so one failing value, such as an empty array list, drops the
            // whole code.
            try
            {
                // Values are produced in the dictionary's enumeration order; the template was
                // filled in sequence-number order, which fixes each field's position.
                qrCode = QRCodeUtility.FormString(QRBuilderTemplate.Select(qr =>
                {
                    return qr.Value.Invoke();
                }));
            }
            catch 
            {
                qrCode = string.Empty; // Send Empty string without exception
            }
            
            return qrCode;
        }

        [QRCodeDescrptionAttribute(VERSION, 1)]
        private string GetVersion()
        {
            // A missing version is encoded as major 0 and minor 0 instead of failing the whole
            // build; the two parts are joined with a literal dot.
            QRVersion qrProjectVersion = dataProvider.GetVersion() ?? new QRVersion(0, 0);
            return QRCodeUtility.ToCultureInvariant(qrProjectVersion.MajorVersion) + "." +
                   QRCodeUtility.ToCultureInvariant(qrProjectVersion.MinorVersion);
        }

        [QRCodeDescrptionAttribute(ECC, 2)]
        private string GetEcc()
        {
            // This builder always writes 0 here, and it does the same for the group number and
            // total groups fields that follow.
            return "0";
        }

        [QRCodeDescrptionAttribute(GROUP_NUMBER, 3)]
        private string GetGroupNumber()
        {
            return "0";
        }

        [QRCodeDescrptionAttribute(TOTAL_GROUPS, 4)]
        private string GetTotalGroups()
        {
            return "0";
        }

        [QRCodeDescrptionAttribute(PROJECT_NAME, 5)]
        private string GetProjectName()
        {
            // Null text is replaced by an empty string before SanitizeSeperator, so an absent
            // value still takes up its field; location, author, date, description and group name
            // follow the same pattern.
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetProjectName() ?? string.Empty);
        }

        [QRCodeDescrptionAttribute(PROJECT_LOCATION, 6)]
        private string GetProjectLocation()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetProjectLocation() ?? string.Empty);
        }

        [QRCodeDescrptionAttribute(AUTHOR, 7)]
        private string GetAuthor()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetAuthor() ?? string.Empty);
        }

        [QRCodeDescrptionAttribute(DATE, 8)]
        private string GetCreatedDate()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetCreatedDate() ?? string.Empty);
        }

        [QRCodeDescrptionAttribute(DESCRIPTION, 9)]
        private string GetDescription() 
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetDescription() ?? string.Empty);
        }

        [QRCodeDescrptionAttribute(GROUP_ID, 10)]
        private string GetGroupId() 
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetGroupId());
        }

        [QRCodeDescrptionAttribute(GROUP_NAME, 11)]
        private string GetGroupName()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetGroupName() ?? string.Empty);
        }

        [QRCodeDescrptionAttribute(ARRAY_TYPE, 12)]
        private string GetArrayType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayType());
        }

        [QRCodeDescrptionAttribute(PRODUCT_TYPE, 13)]
        private string GetProductType()
        {
            // The product type field is filled from the provider's series type.
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSeriesType());
        }

        [QRCodeDescrptionAttribute(SYSTEM_TYPE, 14)]
        private string GetSystemType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSystemType());
        }

        [QRCodeDescrptionAttribute(ARRAY_COUNT, 15)]
        private string GetArrayCount()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayCount());
        }

        [QRCodeDescrptionAttribute(SPEAKER_COUNT, 16)]
        private string GetSpeakerCount()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSpeakerCount());
        }

        [QRCodeDescrptionAttribute(ACCESSORY_COUNT, 17)]
        private string GetAccessoryCount()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetAccessoryCount());
        }

        [QRCodeDescrptionAttribute(SYSTEM_GROUP_COLOR, 18)]
        private string GetSystemGroupColor()
        {
            // The color is returned as given, without SanitizeSeperator or ToCultureInvariant,
            // unlike the other text fields.
            return dataProvider.GetSystemGroupColor();
        }

        [QRCodeDescrptionAttribute(GROUPPOSITIONS, 19)]
        private string GetSystemGroupPositions()
        {
            // Get auto layout value
            bool autoLayout = dataProvider.IsLayoutAuto();
            // Suspended systems take X and Y from the top of the speaker or group, and other
            // systems take them from the bottom; Z always contributes both the top and the bottom
            // value.
            bool IsTopSuspended = dataProvider.IsSuspendedSystem();

            List<string> groupPositions = new List<string>();
            // This is fetched on every call, though only the multi-array branch reads it.
            SystemGroupDTO systemGroupDTO = dataProvider.GetSystemGroupDetails();

            // With exactly one array, the position is the first array's absolute position whatever
            // the layout mode, and GetArrayDetails must return at least one item or the indexing
            // throws and Build returns empty. Otherwise the group centre is used in auto layout,
            // and manual layout yields four empty strings.
            if (dataProvider.GetArrayCount() == 1)
            {
                var speakerDetails = dataProvider.GetArrayDetails()[0];

                groupPositions.Add(QRCodeUtility.ToCultureInvariant(IsTopSuspended
                    ? speakerDetails.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX.RoundOffToFourDigits()
                    : speakerDetails.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.RoundOffToFourDigits()));//Assembly-X COordinae
                groupPositions.Add(QRCodeUtility.ToCultureInvariant(IsTopSuspended
                    ? speakerDetails.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY.RoundOffToFourDigits()
                    : speakerDetails.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.RoundOffToFourDigits()));//Assembly- Y Coordinate
                // The Z values are always added top first, then bottom, giving X, Y, top Z, bottom
                // Z.
                groupPositions.Add(QRCodeUtility.ToCultureInvariant
                    (speakerDetails.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.RoundOffToFourDigits()));//Assembly- Height
                groupPositions.Add(QRCodeUtility.ToCultureInvariant(
                    speakerDetails.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.RoundOffToFourDigits()));
            }
            else
            {
                //Get TOP/Single Systemgroup details & position of group center.
                groupPositions.Add(QRCodeUtility.ToCultureInvariant(autoLayout ? (IsTopSuspended
                    ? systemGroupDTO.CenterPositions.TopX.RoundOffToFourDigits()
                    : systemGroupDTO.CenterPositions.BottomX.RoundOffToFourDigits()) : string.Empty));
                groupPositions.Add(QRCodeUtility.ToCultureInvariant(autoLayout ? (IsTopSuspended
                    ? systemGroupDTO.CenterPositions.TopY.RoundOffToFourDigits()
                    : systemGroupDTO.CenterPositions.BottomY.RoundOffToFourDigits()) : string.Empty));
                groupPositions.Add(QRCodeUtility.ToCultureInvariant(autoLayout
                    ? systemGroupDTO.CenterPositions.TopZ.RoundOffToFourDigits()
                    : string.Empty));
                groupPositions.Add(QRCodeUtility.ToCultureInvariant(autoLayout
                    ? systemGroupDTO.CenterPositions.BottomZ.RoundOffToFourDigits()
                    : string.Empty));
            }

            // The list always holds four entries, so the nested field length does not depend on
            // the branch taken or the layout mode.
            return QRCodeUtility.FormString(groupPositions);
        }

        [QRCodeDescrptionAttribute(LENGTH, 20)]
        private string GetSystemGroupLength()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayLength());
        }

        [QRCodeDescrptionAttribute(SPACING, 21)]
        private string GetSystemGroupSpacing()
        {
            // Spacing is returned raw, like the group color.
            return dataProvider.GetSpacing();
        }

        [QRCodeDescrptionAttribute(ARRAY_DETAILS, 22)]
        private string GetArrayDetails()
        {
            bool IsTopSuspended = dataProvider.IsSuspendedSystem();
            // A sequential index is written into each record, starting at 0 in provider order.
            int arrayId = 0;
            List<string> arrayInfo = new List<string>();

            // Each array adds nine entries: index, name, top and bottom box vertical angles,
            // horizontal angle, X, Y, top Z and bottom Z. For example, two arrays give 18 entries
            // with indexes 0 and 1.
            dataProvider.GetArrayDetails().ForEach((speakerDetail) =>
            {
                arrayInfo.Add(QRCodeUtility.ToCultureInvariant(arrayId));
                arrayInfo.Add(QRCodeUtility.SanitizeSeperator(speakerDetail.SystemGroupLoudSpeakerName));
                // Both vertical angles come from provider-wide calls, not from speakerDetail, so
                // every record repeats the same two values.
                arrayInfo.Add(QRCodeUtility.ToCultureInvariant(dataProvider.GetTopBoxVAngle().TruncateValue()));
                arrayInfo.Add(QRCodeUtility.ToCultureInvariant(dataProvider.GetBottomBoxVAngle().TruncateValue()));
                // The speaker's own horizontal angle is truncated first and then converted by
                // GetHAngleUI.
                arrayInfo.Add(QRCodeUtility.ToCultureInvariant(dataProvider.GetHAngleUI(speakerDetail.LoudSpeakerAiming.LoudSpeakerHAngle.TruncateValue())));
                arrayInfo.Add(QRCodeUtility.ToCultureInvariant(IsTopSuspended ? speakerDetail.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX.RoundOffToFourDigits() : speakerDetail.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.RoundOffToFourDigits()));
                arrayInfo.Add(QRCodeUtility.ToCultureInvariant(IsTopSuspended ? speakerDetail.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY.RoundOffToFourDigits() : speakerDetail.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.RoundOffToFourDigits()));
                arrayInfo.Add(QRCodeUtility.ToCultureInvariant(speakerDetail.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.RoundOffToFourDigits()));
                arrayInfo.Add(QRCodeUtility.ToCultureInvariant(speakerDetail.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.RoundOffToFourDigits()));
                arrayId++;
            });

            return QRCodeUtility.FormString(arrayInfo);
        }

        [QRCodeDescrptionAttribute(SPEAKER_DETAILS, 23)]
        private string GetSpeakerDetails()
        {
            List<string> speakerAndAccessories = new List<string>();
            // The accessory list arrives through the out parameter of the same call.
            var speakerDetails = dataProvider.GetSpeakerDetails(out List<QRCodeAccessoryDTO> accessories);
           
            // Each speaker adds five entries, and each accessory then adds four after all
            // speakers, in one flat list; for example, three speakers and two accessories give 15
            // + 8 = 23 entries.
            speakerDetails.ForEach(speaker =>
            {
                speakerAndAccessories.Add(QRCodeUtility.ToCultureInvariant(speaker.Index));
                speakerAndAccessories.Add(QRCodeUtility.ToCultureInvariant(speaker.Number));
                speakerAndAccessories.Add(QRCodeUtility.ToCultureInvariant(speaker.Type));
                speakerAndAccessories.Add(QRCodeUtility.ToCultureInvariant(speaker.Angle));
                speakerAndAccessories.Add(QRCodeUtility.ToCultureInvariant(speaker.CircuitColorIndex));
            });

            accessories.ForEach(accessory =>
            {
                speakerAndAccessories.Add(QRCodeUtility.ToCultureInvariant(accessory.Index));
                speakerAndAccessories.Add(QRCodeUtility.ToCultureInvariant(accessory.Type));
                speakerAndAccessories.Add(QRCodeUtility.ToCultureInvariant(accessory.Name));
                speakerAndAccessories.Add(QRCodeUtility.ToCultureInvariant(accessory.Angle));
            });
           
            return QRCodeUtility.FormString(speakerAndAccessories);
        }

        [QRCodeDescrptionAttribute(ARRAY_STATICS, 24)]
        private string GetArrayStatics()
        {
            // The seven values come in a fixed order: height, depth, attachment span, front load,
            // rear load, total weight and load limit; only height and depth are truncated.
            List<string> arrayStatics = new List<string>
            {
                QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayHeight().TruncateValue()),
                QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayDepth().TruncateValue()),
                QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayAttachmentSpan()),
                QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayFrontPointLoad()),
                QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayRearPointLoad()),
                QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayTotalWeight()),
                QRCodeUtility.ToCultureInvariant(dataProvider.GetLoadLimit())
            };

            return QRCodeUtility.FormString(arrayStatics);
        }

        [QRCodeDescrptionAttribute(SUSPENSION_MODE, 25)]
        private string GetSuspensionMode()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSuspensionMode());
        }

        [QRCodeDescrptionAttribute(SUSPENSION_TYPE, 26)]
        private string GetSuspensionType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSuspensionPointType());
        }

        [QRCodeDescrptionAttribute(CABLE_WEIGHT, 27)]
        private string GetCableWeight()
        {
            // Non-suspended systems leave this field empty instead of writing a cable weight.
            return dataProvider.IsSuspendedSystem() ? QRCodeUtility.ToCultureInvariant(dataProvider.GetCableWeight()) : string.Empty;
        }

        [QRCodeDescrptionAttribute(TOP_FRAME_TYPE, 28)]
        private string GetTopFrameType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetTopFrameType());
        }

        [QRCodeDescrptionAttribute(BOTTOM_FRAME_TYPE, 29)]
        private string GetBottomFrameType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetBottomFrameType());
        }

        [QRCodeDescrptionAttribute(FRAME_ORIENTATION, 30)]
        private string GetFrameOrientation()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetFrameOrientation());
        }

        [QRCodeDescrptionAttribute(EXTENSION_BAR_LOCATION, 31)]
        private string GetExtBarOrientation()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetExtBarOrientation());
        }

        [QRCodeDescrptionAttribute(EXTENSION_BAR_Position, 32)]
        private string GetExtBarPosition()
        {
            // The position text is passed through without any conversion.
            return dataProvider.GetExtBarPosition();
        }

        [QRCodeDescrptionAttribute(FRONT_ATTACHMENT_POINT, 33)]
        private string GetFrontAttachmentPoint()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetFrontAttachmentPoint());
        }

        [QRCodeDescrptionAttribute(REAR_ATTACHMENT_POINT, 34)]
        private string GetRearAttachmentPoint()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetRearAttachmentPoint());
        }

        [QRCodeDescrptionAttribute(PICKUP_POINT, 35)]
        private string GetPickupPoint()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetPickupPoint());
        }

        [QRCodeDescrptionAttribute(PULL_BACK_OPTION, 36)]
        private string GetPullBackOption()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.HasPullBack());
        }

        [QRCodeDescrptionAttribute(MIN_PULL_BACK_LOAD, 37)]
        private string GetMinPullBackLoad()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetMinPullBackLoad());
        }

        /// <summary>
        /// Initializes the template for the QR Code
        /// </summary>
        /// <returns>Template dictionary containing methods to generate the respective columns of QR Code</returns>
        private Dictionary<string, Func<string>> InitializeQRBuilderTemplate()
        {
            // Collects the sequence number, description and delegate of each tagged getter before
            // sorting.
            List<Tuple<int, string, Func<string>>> templateDefinitions = new List<Tuple<int, string, Func<string>>>();
            // NonPublic plus Instance finds the private getters; inherited non-public methods,
            // such as those of object, carry no QRCodeDescrptionAttribute and are skipped.
            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                object[] attrs = method.GetCustomAttributes(typeof(QRCodeDescrptionAttribute), false);
                // Only methods with exactly one such attribute are included; a getter without it
                // is silently left out of the payload.
                if (attrs != null && attrs.Length == 1)
                {
                    if (attrs[0] is QRCodeDescrptionAttribute desc)
                    {
                        // Expression.Constant(this) binds the instance, giving a parameterless
                        // Func<string> that avoids reflection on every build. A tagged getter must
                        // take no parameters and return string, or building the expression throws
                        // in the constructor.
                        Func<string> methodCall =  Expression.Lambda<Func<string>>(Expression.Call(Expression.Constant(this), method)).Compile();
                        templateDefinitions.Add(new Tuple<int, string, Func<string>>(desc.SequenceNumber, desc.Description, methodCall));
                    }
                }
            }
            // Form dictionary
            return templateDefinitions.OrderBy(k => k.Item1).ToDictionary(k => k.Item2, v => v.Item3);
        }

        /// <summary>
        /// Tags a getter with its field description, which is used as the template key, and with
        /// its position in the payload.
        /// </summary>
        private sealed class QRCodeDescrptionAttribute : DescriptionAttribute
        {
            public int SequenceNumber { get; private set; }

            public QRCodeDescrptionAttribute(string description, int sequenceNumber) : base(description)
            {
                SequenceNumber = sequenceNumber;
            }
        }
    }
}
