/*
 * Serialises one system group into a flat QR payload string by calling a fixed sequence of private
 * getters, most of which read the current IQRCodeDataProvider and format one field. The
 * constructor finds those getters by reflection through their QRCodeDescrption attribute, binds
 * each to this instance and stores them in sequence-number order. Build stores the provider in a
 * shared field, then runs every getter in that order and joins the outputs with
 * QRCodeUtility.FormString; several fields are themselves lists joined the same way. Any exception
 * from a getter makes Build return an empty string.
 */
using PredictionDTO;
using PredictionDTO.ArrayTemplate;
using PredictionQRCode.Interfaces;
using PredictionQRCode.Models;
using PredictionSystems;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Utilities;

namespace PredictionQRCode.ConcreteImlementation
{
    public class PointSourceQRCodeBuilder : IQRCodeBuilder
    {
        #region "==Constants=="

        /// <summary>
        /// Field names given to the QRCodeDescrption attributes below; a name used by an attribute
        /// becomes that getter's key in QRBuilderTemplate, so two getters must not share one.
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
        private const string ARRAY_COUNT = "NoOfPositions";
        private const string ACCESSORY_COUNT = "AccessoryCount";
        private const string HORN_ORIENTATION = "HornOrientation";
        private const string SYSTEM_GROUP_COLOR = "SystemGroupColor";
        private const string GROUPPOSITIONS = "GroupPositions";
        private const string LENGTH = "Length";
        private const string SPACING = "Spacing";
        private const string ARRAY_DETAILS = "ArrayDetails";
        private const string ACCESSORY_DETAILS = "AccessoryDetails";
        private const string ARRAY_STATICS = "ArrayStatics";

        private const string SUSPENSION_TYPE = "SuspensionPoint";
        private const string CABLE_WEIGHT = "CableWeight";
        private const string TOP_FRAME_TYPE = "TopFrameType";
        private const string BOTTOM_FRAME_TYPE = "BottomFrameType";

        private const string FRONT_ATTACHMENT_POINT = "FrontPointPosition";
        private const string REAR_ATTACHMENT_POINT = "RearPointPosition";
        private const string PICKUP_POINT = "PickupPoint";
        private const string PULL_BACK_OPTION = "PullBackOption";
        #endregion

        #region "==MemberVariables=="
        /// <summary>
        /// Field name mapped to a compiled delegate that calls the matching getter on this
        /// instance; filled once in the constructor and read by every Build call.
        /// </summary>
        private readonly Dictionary<string, Func<string>> QRBuilderTemplate;
        /// <summary>
        /// Set by Build before any getter runs; the getters read it instead of taking a parameter,
        /// so a delegate run before Build has stored a provider throws NullReferenceException, and
        /// two Builds running at once on one instance would both write this field.
        /// </summary>
        private IQRCodeDataProvider dataProvider;
        #endregion

        #region "==Constructor=="
        public PointSourceQRCodeBuilder()
        {
            // The reflection and expression compilation happen here once, so later Build calls
            // only invoke ready delegates.
            QRBuilderTemplate = InitializeQRBuilderTemplate();
        }
        #endregion

        #region "==IQRCodeBuilder=="

        public string Build(IQRCodeDataProvider dataProvider)
        {
            // A null provider throws before anything is stored or any getter runs.
            this.dataProvider = dataProvider ?? throw new ArgumentNullException("QRCodeDataProvider", "QR Code Data Provider cannot be NULL");

            string qrBuilder = string.Empty;

            try
            {
                // Select is lazy, so each getter actually runs inside FormString, within this try;
                // values come out in the order the template was filled, from VERSION (1) to
                // PULL_BACK_OPTION (30).
                qrBuilder = QRCodeUtility.FormString(QRBuilderTemplate.Select(qr => qr.Value()));
            }
            catch
            {
                // Any exception from a getter, such as an index error in the position fields,
                // yields an empty payload instead of a partly written one.
                qrBuilder = string.Empty;
            }

            return qrBuilder;
        }

        #endregion


        #region "==Methods=="

        /// <summary>
        /// Writes major and minor version joined by a dot, e.g. 2 and 1 give "2.1"; a null version
        /// from the provider is written as "0.0".
        /// </summary>
        [QRCodeDescrption(VERSION, 1)]
        private string GetVersion()
        {
            var version = (dataProvider.GetVersion() ?? new QRVersion(0, 0));
            return QRCodeUtility.ToCultureInvariant(version.MajorVersion) + @"." + QRCodeUtility.ToCultureInvariant(version.MinorVersion);
        }

        /// <summary>
        /// ECC, group number and total groups are fixed to "0", keeping positions 2 to 4 filled.
        /// </summary>
        [QRCodeDescrption(ECC, 2)]
        private string GetEcc()
        {
            return @"0";
        }

        [QRCodeDescrption(GROUP_NUMBER, 3)]
        private string GetGroupNumber()
        {
            return @"0";
        }

        [QRCodeDescrption(TOTAL_GROUPS, 4)]
        private string GetTotalGroups()
        {
            return @"0";
        }

        /// <summary>
        /// Free-text fields are null-coalesced to empty and passed through SanitizeSeperator, so a
        /// null name still produces an empty field in position 5.
        /// </summary>
        [QRCodeDescrption(PROJECT_NAME, 5)]
        private string GetProjectName()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetProjectName() ?? string.Empty);
        }

        [QRCodeDescrption(PROJECT_LOCATION, 6)]
        private string GetProjectLocation()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetProjectLocation() ?? string.Empty);
        }

        [QRCodeDescrption(AUTHOR, 7)]
        private string GetAuthor()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetAuthor() ?? string.Empty);
        }

        [QRCodeDescrption(DATE, 8)]
        private string GetCreatedDate()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetCreatedDate() ?? string.Empty);
        }

        [QRCodeDescrption(DESCRIPTION, 9)]
        private string GetDescription()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetDescription() ?? string.Empty);
        }

        [QRCodeDescrption(GROUP_ID, 10)]
        private string GetGroupId()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetGroupId());
        }

        [QRCodeDescrption(GROUP_NAME, 11)]
        private string GetGroupName()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetGroupName() ?? string.Empty);
        }

        [QRCodeDescrption(ARRAY_TYPE, 12)]
        private string GetArrayType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayType());
        }

        [QRCodeDescrption(PRODUCT_TYPE, 13)]
        private string GetProductType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSeriesType());
        }

        [QRCodeDescrption(SYSTEM_TYPE, 14)]
        private string GetSystemType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSystemType());
        }

        [QRCodeDescrption(ARRAY_COUNT, 15)]
        private string GetArrayCount()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayCount());
        }

        [QRCodeDescrption(HORN_ORIENTATION, 16)]
        private string GetHornOrientation()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetHornOrientation());
        }

        /// <summary>
        /// The color, like the spacing at position 20, is returned as the provider gives it,
        /// without ToCultureInvariant or SanitizeSeperator.
        /// </summary>
        [QRCodeDescrption(SYSTEM_GROUP_COLOR, 17)]
        private string GetSystemGroupColor()
        {
            return dataProvider.GetSystemGroupColor();
        }

        /// <summary>
        /// Always emits four values as one nested list: X and Y, then top Z and bottom Z. With an
        /// array count of exactly 1 they come from that array's absolute position; otherwise from
        /// the group's center positions.
        /// </summary>
        [QRCodeDescrption(GROUPPOSITIONS, 18)]
        private string GetSystemGroupPositions()
        {
            // isManual holds the result of IsLayoutAuto; when it is false the four center values
            // are written as empty strings, while the single-array branch ignores it.
            bool isManual = dataProvider.IsLayoutAuto();
            bool isSuspendedSystem = dataProvider.IsSuspendedSystem();

            var groupPositions = new List<string>();
            SystemGroupDTO systemGroupDto = dataProvider.GetSystemGroupDetails();
            // A count of 1 with no entries in GetArrayDetails makes index 0 throw, which Build
            // turns into an empty payload.
            if (dataProvider.GetArrayCount() == 1)
            {
                LoudSpeakerDTO speaker = dataProvider.GetArrayDetails()[0];
                // Suspended systems report top X and Y, other systems bottom X and Y; Z is always
                // top then bottom.
                groupPositions.Add(QRCodeUtility.ToCultureInvariant(isSuspendedSystem ? speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX.RoundOffToFourDigits() : speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.RoundOffToFourDigits()));

                groupPositions.Add(QRCodeUtility.ToCultureInvariant(isSuspendedSystem ? speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY.RoundOffToFourDigits() : speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.RoundOffToFourDigits()));

                groupPositions.Add(QRCodeUtility.ToCultureInvariant(speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.RoundOffToFourDigits()));
                groupPositions.Add(QRCodeUtility.ToCultureInvariant(speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.RoundOffToFourDigits()));

                return QRCodeUtility.FormString(groupPositions);
            }

            //Center Position
            groupPositions.Add(QRCodeUtility.ToCultureInvariant(isManual ? (isSuspendedSystem ? systemGroupDto.CenterPositions.TopX.RoundOffToFourDigits() : systemGroupDto.CenterPositions.BottomX.RoundOffToFourDigits()) : string.Empty));

            // Same selection for the center: top or bottom X and Y by IsSuspendedSystem, then top
            // and bottom Z, each passed through RoundOffToFourDigits.
            groupPositions.Add(QRCodeUtility.ToCultureInvariant(isManual ? (isSuspendedSystem ? systemGroupDto.CenterPositions.TopY.RoundOffToFourDigits() : systemGroupDto.CenterPositions.BottomY.RoundOffToFourDigits()) : string.Empty));

            groupPositions.Add(QRCodeUtility.ToCultureInvariant(isManual ? systemGroupDto.CenterPositions.TopZ.RoundOffToFourDigits() : string.Empty));
            groupPositions.Add(QRCodeUtility.ToCultureInvariant(isManual ? systemGroupDto.CenterPositions.BottomZ.RoundOffToFourDigits() : string.Empty));

            return QRCodeUtility.FormString(groupPositions);
        }

        [QRCodeDescrption(LENGTH, 19)]
        private string GetSystemGroupLength()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayLength());
        }

        [QRCodeDescrption(SPACING, 20)]
        private string GetSystemGroupSpacing()
        {
            return dataProvider.GetSpacing();
        }

        /// <summary>
        /// Emits nine values per array entry, flattened into one list: running index from 0,
        /// sanitized name, horizontal angle mapped through GetHAngleUI, vertical angle, roll, top
        /// X, Y and Z, and bottom Z. Two speakers give 18 values with indexes 0 and 1; no speakers
        /// give an empty list.
        /// </summary>
        [QRCodeDescrption(ARRAY_DETAILS, 21)]
        private string GetArrayDetails()
        {
            int idCount = 0;
            List<string> arrayDetails = new List<string>();
            foreach (LoudSpeakerDTO speaker in dataProvider.GetArrayDetails())
            {
                arrayDetails.Add(QRCodeUtility.ToCultureInvariant(idCount));
                arrayDetails.Add(QRCodeUtility.SanitizeSeperator(speaker.SystemGroupLoudSpeakerName));
                // The horizontal angle is truncated before GetHAngleUI converts it; the vertical
                // angle on the next line comes from GetVAngle, which takes no speaker argument, so
                // every entry is written from the same call.
                arrayDetails.Add(QRCodeUtility.ToCultureInvariant(dataProvider.GetHAngleUI(speaker.LoudSpeakerAiming.LoudSpeakerHAngle.TruncateValue())));
                arrayDetails.Add(QRCodeUtility.ToCultureInvariant(dataProvider.GetVAngle().TruncateValue()));
                arrayDetails.Add(QRCodeUtility.ToCultureInvariant(speaker.LoudSpeakerAiming.LoudSpeakerRollAngle.TruncateValue()));

                arrayDetails.Add(QRCodeUtility.ToCultureInvariant(speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX.RoundOffToFourDigits()));
                arrayDetails.Add(QRCodeUtility.ToCultureInvariant(speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY.RoundOffToFourDigits()));
                arrayDetails.Add(QRCodeUtility.ToCultureInvariant(speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.RoundOffToFourDigits()));
                arrayDetails.Add(QRCodeUtility.ToCultureInvariant(speaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.RoundOffToFourDigits()));

                // The index counts entries written, so it matches the position in the
                // GetArrayDetails sequence rather than any id stored on the speaker.
                idCount++;
            }

            return QRCodeUtility.FormString(arrayDetails);
        }

        /// <summary>
        /// Five statics in fixed order: attachment span, front point load, rear point load, total
        /// weight and load limit.
        /// </summary>
        [QRCodeDescrption(ARRAY_STATICS, 22)]

        private string GetArrayStatics()
        { 
            List<string> arrayStatics = new List<string>()
            {
                 QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayAttachmentSpan()),
                 QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayFrontPointLoad()),
                 QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayRearPointLoad()),
                 QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayTotalWeight()),
                 QRCodeUtility.ToCultureInvariant(dataProvider.GetLoadLimit()),
            };

            return QRCodeUtility.FormString(arrayStatics);
        }

        [QRCodeDescrption(SUSPENSION_TYPE, 23)]
        private string GetSuspensionType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSuspensionPointType());
        }

        [QRCodeDescrption(CABLE_WEIGHT, 24)]
        private string GetCableWeight()
        {
            // Only suspended systems carry a cable weight; others get an empty string so fields 25
            // to 30 keep their places.
            if(dataProvider.IsSuspendedSystem())
                return QRCodeUtility.ToCultureInvariant(dataProvider.GetCableWeight());

            return string.Empty;
        }

        [QRCodeDescrption(TOP_FRAME_TYPE, 25)]
        private string GetTopFrameType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetTopFrameType());
        }

        [QRCodeDescrption(BOTTOM_FRAME_TYPE, 26)]
        private string GetBottomFrameType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetBottomFrameType());
        }

        [QRCodeDescrption(FRONT_ATTACHMENT_POINT, 27)]
        private string GetFrontAttachmentPoint()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetFrontAttachmentPoint());
        }

        [QRCodeDescrption(REAR_ATTACHMENT_POINT, 28)]
        private string GetRearAttachmentPoint()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetRearAttachmentPoint());
        }


        [QRCodeDescrption(PICKUP_POINT, 29)]
        private string GetPickupPoint()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetPickupPoint());
        }

        [QRCodeDescrption(PULL_BACK_OPTION, 30)]
        private string GetPullBackOption()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.HasPullBack());
        }

        #region "==Private Methods=="
        /// <summary>
        /// Collects each non-public instance method of the runtime type that carries exactly one
        /// QRCodeDescrption attribute, compiles a delegate calling it on this instance, and returns
        /// them keyed by description in ascending sequence number. Methods without the attribute,
        /// such as this one, are skipped.
        /// </summary>
        private Dictionary<string, Func<string>> InitializeQRBuilderTemplate()
        {

            var methodInfo = GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);
            var allMethods = new List<Tuple<int, string, Func<string>>>();
            foreach (MethodInfo method in methodInfo)
            {

                var attributes = method.GetCustomAttributes(typeof(QRCodeDescrptionAttribute), false);
                // With inherit set to false, only attributes declared directly on the method
                // count.
                if (attributes != null && attributes.Length == 1)
                {
                    var att = attributes[0];
                    if (att is QRCodeDescrptionAttribute descriptionAttribute)
                    {
                        // The expression tree binds this as a constant target, giving a
                        // parameterless Func<string> and avoiding MethodInfo.Invoke on each Build.
                        var lambda = Expression.Lambda<Func<string>>(Expression.Call(Expression.Constant(this), method)).Compile();
                        allMethods.Add(new Tuple<int, string, Func<string>>(descriptionAttribute.SequenceNumber, descriptionAttribute.Description, lambda));
                    }
                }
        }


            // Sorting fixes insertion order, which Build reads back when enumerating; ToDictionary
            // throws ArgumentException if two getters share a description, failing construction.
            // Equal sequence numbers are allowed, and OrderBy keeps their reflection order.
            return allMethods.OrderBy(k => k.Item1)
                            .ToDictionary(k => k.Item2, v => v.Item3);
        }
        #endregion
        #endregion

        #region "==Nested Class=="

        /// <summary>
        /// Marks a getter for the template: Description, from the base DescriptionAttribute, is the
        /// field name and SequenceNumber its position in the payload.
        /// </summary>
        sealed private class QRCodeDescrptionAttribute : DescriptionAttribute
        {
            public int SequenceNumber { get; private set; }
            public QRCodeDescrptionAttribute(string description, int sequenceNumber) : base(description)
            {
                SequenceNumber = sequenceNumber;
            }
        }

        #endregion
    }

}
