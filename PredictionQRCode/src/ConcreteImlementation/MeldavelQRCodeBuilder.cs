/*
 * Builds a single comma-separated QR code payload for a loudspeaker system group, taking every
 * value from an IQRCodeDataProvider. At construction, reflection finds the private methods marked
 * with QRCodeDescrptionAttribute. Each one is compiled into a delegate bound to this instance and
 * stored in a dictionary keyed by description, filled in ascending sequence number. Build stores
 * the provider in a field, calls every delegate in that order and joins their strings with
 * QRCodeUtility.FormString. The delegates read the dataProvider field when invoked, so they only
 * work after Build has assigned it. Nested lists use the same comma, so they flatten into one list
 * of fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.QRCode;
using Utilities;
using PredictionQRCode.Interfaces;
using PredictionQRCode.Models;


namespace PredictionQRCode.ConcreteImlementation
{
    public class MeldavelQRCodeBuilder : IQRCodeBuilder
    {
        #region "PRIVATE FIELDS & CONSTANT"
        /// <summary>
        /// Marks a private getter as one payload field: Description becomes its dictionary key and
        /// SequenceNumber its position. InitializeQRBuilderTemplate only uses methods that carry
        /// exactly one of these.
        /// </summary>
        private sealed class QRCodeDescrptionAttribute : DescriptionAttribute
        {
            public int SequenceNumber { get; private set; }
            
            public QRCodeDescrptionAttribute(string description, int sequenceNumber) : base(description)
            {
                SequenceNumber = sequenceNumber;
            }
        }

        
        /// <summary>
        /// These become the template dictionary keys. ToDictionary throws ArgumentException in the
        /// constructor if two marked methods share one, so each must stay distinct.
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
        private const string SYSTEM_GROUP_COLOR = "SystemGroupColor";
        private const string GROUPPOSITIONS = "GroupPositions";
        private const string LENGTH = "Length";
        private const string SPACING_CENTER = "SpacingCenter";
        private const string SPACING_EDGE = "SpacingEdge";
        private const string ARRAY_DETAILS = "ArrayDetails";
        private const string SPEAKER_DETAILS="SpeakerDetails";
        
        /// <summary>
        /// Maps each field description to its compiled getter. It is built once per instance, in
        /// sequence order, so Build's enumeration yields the fields in payload order.
        /// </summary>
        private readonly Dictionary<string, Func<string>> QRBuilderTemplate;

        /// <summary>
        /// Build sets this before any getter runs. Every marked method dereferences it, so invoking
        /// a template delegate earlier throws NullReferenceException.
        /// </summary>
        private IQRCodeDataProvider dataProvider=null;

        #endregion
        #region "Constructor"
        public MeldavelQRCodeBuilder()
        {
            QRBuilderTemplate = InitializeQRBuilderTemplate();
        }
        #endregion

        #region "Interface Imlementation"
        /// <summary>
        /// To build the QR Code of the system with the given input data provider
        /// </summary>
        /// <param name="dataProvider"></param>
        /// <returns></returns>
        public string Build(IQRCodeDataProvider dataProvider)
        {
            // The null check runs outside the try, so a missing provider surfaces as
            // ArgumentNullException rather than as an empty result.
            this.dataProvider = dataProvider ?? throw new ArgumentNullException ("QRCodeDataProvider", "QR Code Data Provider cannot be NULL");

            string result = string.Empty;

            try
            {
                // The query is lazy, and string.Join enumerates it inside the try. An exception
                // from any single field getter therefore discards the whole payload, and Build
                // returns an empty string.
                result=QRCodeUtility.FormString(from qr in QRBuilderTemplate
                                            select qr.Value());
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }
        #endregion

        #region "PRIVATE METHODS"
        /// <summary>
        /// To get the version from IQRCodeDataProvider
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(VERSION,1)]
        private string GetVersion()
        {
            // A null version falls back to 0.0; for example, QRVersion(2, 3) yields "2.3".
            QRVersion qrVer = dataProvider.GetVersion() ?? new QRVersion (0,0);

            return QRCodeUtility.ToCultureInvariant (qrVer.MajorVersion) + "." + QRCodeUtility.ToCultureInvariant(qrVer.MinorVersion);
        }

        /// <summary>
        /// Returns constant for ECC
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(ECC, 2)]
        private string GetEcc()
        {
            // ECC, group number and total groups are always emitted as the fixed text 0.
            return "0";
        }

        /// <summary>
        /// To Get the System group number
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(GROUP_NUMBER,3)]
        private string GetGroupNumber()
        {
            return "0";
        }

        /// <summary>
        /// returns the total number of group to qr code builder
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(TOTAL_GROUPS, 4)]
        private string GetTotalGroups()
        {
            return "0";
        }
        
        /// <summary>
        /// returns the Project name of the given system
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(PROJECT_NAME,5)]
        private string GetProjectName()
        {
            // Free-text fields are null-coalesced first because SanitizeSeperator calls Replace on
            // its input. Any comma in the text becomes #@$ so it cannot split the field; for
            // example, "Hall, East" becomes "Hall#@$ East".
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetProjectName() ?? string.Empty);
        }
        /// <summary>
        /// To Get the Project City as a separate Field
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(PROJECT_LOCATION,6)]
        private string GetProjectLocation()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetProjectLocation() ?? string.Empty);
        }

        /// <summary>
        /// returns the creator name of the given system
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(AUTHOR,7)]
        private string GetAuthor()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetAuthor() ?? string.Empty);
        }

        /// <summary>
        /// To get the created date
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(DATE,8)]
        private string GetCreatedDate()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetCreatedDate() ?? string.Empty);
        }

        /// <summary>
        /// returns the Prediction name and version (eg: Prediction -2.2 Beta)
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(DESCRIPTION, 9)]
        private string GetDescription()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetDescription() ?? string.Empty);
        }

        /// <summary>
        /// returns the group ID of the given system
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(GROUP_ID,10)]
        private string GetGroupId()
        {
            // Non-text values go through ToCultureInvariant, so a null becomes an empty field and
            // numbers are formatted without locale-specific separators.
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetGroupId());
        }

        /// <summary>
        /// returns the group name
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(GROUP_NAME,11)]
        private string GetGroupName()
        {
            return QRCodeUtility.SanitizeSeperator(dataProvider.GetGroupName() ?? string.Empty);

        }

        /// <summary>
        /// returns the array type of the given system
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(ARRAY_TYPE, 12)]
        private string GetArrayType()
        {
            return QRCodeUtility.ToCultureInvariant (dataProvider.GetArrayType());
        }

        /// <summary>
        /// Returns the Series Name of the group array
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(PRODUCT_TYPE,13)]
        private string GetProductType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSeriesType());
        }

        /// <summary>
        /// returns the system type of the given system
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(SYSTEM_TYPE, 14)]
        private string GetSystemType()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetSystemType());
        }

        /// <summary>
        /// returns the Array count in the given System group
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(ARRAY_COUNT,15)]
        private string GetArrayCount()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetArrayCount());
        }

        /// <summary>
        /// returns the group color of the given system
        /// </summary>

        [QRCodeDescrption(SYSTEM_GROUP_COLOR,16)]
        private string GetSystemGroupColor()
        {
            // Returned as-is, without culture formatting or comma replacement, so the provider's
            // text goes straight into the payload.
            return dataProvider.GetSystemGroupColor();
        }

        /// <summary>
        /// returns the positions of the given system
        /// </summary>
        [QRCodeDescrption(GROUPPOSITIONS,17)]
        private string GetSystemGroupPositions()
        {
            bool IsLayoutAuto = dataProvider.IsLayoutAuto();
            bool IsSuspendedSystem = dataProvider.IsSuspendedSystem();
            List<string> resultItems = new List<string>();
            SystemGroupDTO systemGroupDTO = dataProvider.GetSystemGroupDetails();

            // With exactly one array, that array's own absolute position is used. Zero or several
            // arrays take the group-center branch.
            if (dataProvider.GetArrayCount() == 1)
            {
                var arrayDetails = dataProvider.GetArrayDetails();
                LoudSpeakerDTO arrays = arrayDetails[0];
                // For suspended systems, X and Y come from the top point; otherwise they come from
                // the bottom point. Both Z values are always written, top then bottom.
                resultItems.Add(QRCodeUtility.ToCultureInvariant(IsSuspendedSystem ? arrays.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX.RoundOffToFourDigits() : arrays.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.RoundOffToFourDigits()));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(IsSuspendedSystem ? arrays.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY.RoundOffToFourDigits() : arrays.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.RoundOffToFourDigits()));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(arrays.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.RoundOffToFourDigits()));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(arrays.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.RoundOffToFourDigits()));
            }
            else
            {
                // With auto layout, the group center is used with the same top/bottom choice for X
                // and Y. Without it, each of the four values is an empty string, so four empty
                // fields still hold their place and later fields keep their positions.
                resultItems.Add(QRCodeUtility.ToCultureInvariant(IsLayoutAuto ? (IsSuspendedSystem ? systemGroupDTO.CenterPositions.TopX.RoundOffToFourDigits() : systemGroupDTO.CenterPositions.BottomX.RoundOffToFourDigits()) : string.Empty));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(IsLayoutAuto ? (IsSuspendedSystem ? systemGroupDTO.CenterPositions.TopY.RoundOffToFourDigits() : systemGroupDTO.CenterPositions.BottomY.RoundOffToFourDigits()) : string.Empty));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(IsLayoutAuto ? systemGroupDTO.CenterPositions.TopZ.RoundOffToFourDigits() : string.Empty));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(IsLayoutAuto ? systemGroupDTO.CenterPositions.BottomZ.RoundOffToFourDigits() : string.Empty));
            }

            // The four values are joined with the same comma as the outer payload, so they become
            // four consecutive top-level fields rather than one nested field.
            return QRCodeUtility.FormString(resultItems);
        }

        /// <summary>
        /// returns the Calculated length of the given system
        /// </summary>
        [QRCodeDescrption(LENGTH, 18)]
        private string GetSystemGroupLength()
        {
            return QRCodeUtility.ToCultureInvariant(dataProvider.GetMeldavelArrayLength());
        }
        /// <summary>
        /// To Get the Center to Center spacing applied
        /// </summary>
        [QRCodeDescrption(SPACING_CENTER,19)]
        private string GetSystemGroupSpacingCenterToCenter()
        {
            // Spacing and spacing method are also passed through unformatted and unsanitized.
            return dataProvider.GetSpacing();
        }
        /// <summary>
        /// To get the spacing method applied eg: Center ot center
        /// </summary>
        /// <returns></returns>
        [QRCodeDescrption(SPACING_EDGE,20)]
        private string GetSpacingMethod()
        {
            return dataProvider.GetSpacingMethod();
        }

        /// <summary>
        /// returns the loudspeaker details of the given system
        /// </summary>
        [QRCodeDescrption(ARRAY_DETAILS,21)]
        private string GetArrayDetails()
        {
            // Each loudspeaker contributes ten fields plus two per cabinet entry, all flattened
            // into the outer payload. For example, two speakers with 2 and 0 cabinet entries give
            // 14 + 10 = 24 fields.
            int position = 0;
            List<string> resultItems = new List<string>();
            var loudSpeakerDetails = dataProvider.GetArrayDetails();
            foreach (var loudSpeaker in loudSpeakerDetails)
            {
                // The zero-based index follows the order in which the provider returns the arrays;
                // it is not a value taken from the DTO.
                resultItems.Add(QRCodeUtility.ToCultureInvariant(position));
                // The name is not null-coalesced, so a null name makes Replace throw, which Build
                // turns into an empty payload.
                resultItems.Add(QRCodeUtility.SanitizeSeperator(loudSpeaker.SystemGroupLoudSpeakerName));
                resultItems.Add(QRCodeUtility.ToCultureInvariant (dataProvider.GetPositionType(loudSpeaker.UniqueMechanicalId)));
                // The horizontal angle passes through TruncateValue before the provider converts
                // it with GetHAngleUI.
                resultItems.Add(QRCodeUtility.ToCultureInvariant(dataProvider.GetHAngleUI (loudSpeaker.LoudSpeakerAiming.LoudSpeakerHAngle.TruncateValue())));
                // Orientation is written as its integer enum value.
                resultItems.Add(QRCodeUtility.ToCultureInvariant((int)loudSpeaker.Orientation));
                // Unlike GetSystemGroupPositions, X and Y here always come from the bottom point,
                // whether or not the system is suspended.
                resultItems.Add(QRCodeUtility.ToCultureInvariant(loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.RoundOffToFourDigits()));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.RoundOffToFourDigits()));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.RoundOffToFourDigits()));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.RoundOffToFourDigits()));
                resultItems.Add(QRCodeUtility.ToCultureInvariant(loudSpeaker.NoOfCabinets));
                // Cabinet pairs (number, then direction) follow in the provider's order. Their
                // count comes from this list, not from NoOfCabinets.
                var cabinetDetails = dataProvider.GetCabinetsOrientationForMELDAVEL(loudSpeaker.UniqueMechanicalId);

                foreach (var cabinet in cabinetDetails)
                {
                    resultItems.Add(QRCodeUtility.ToCultureInvariant(cabinet.Number));
                    resultItems.Add(QRCodeUtility.ToCultureInvariant(cabinet.Direction));
                }

                position ++;
            }

            return QRCodeUtility.FormString(resultItems);
        }

        private Dictionary<string, Func<string>> InitializeQRBuilderTemplate()
        {
            List<Tuple<int,string,Func<string>>> orderedSequence = new List<Tuple<int, string, Func<string>>>();

            // Only non-public instance methods declared on or inherited by this type are scanned.
            // Inherited attributes are ignored, and any method without exactly one
            // QRCodeDescrptionAttribute is skipped.
            foreach(var method in GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var attributes = method.GetCustomAttributes(typeof(QRCodeDescrptionAttribute), false);

                if (attributes == null || attributes.Length != 1)
                    continue;

                var dataField = attributes[0] as QRCodeDescrptionAttribute;

                if (dataField == null)
                {
                    continue;
                }
                // Compiles a parameterless delegate that calls the method on this instance.
                // Reflection runs once per builder, and each later call reads the current
                // dataProvider.
                Func<string> d = Expression.Lambda<Func<string>>(Expression.Call(Expression.Constant(this), method)).Compile();
                orderedSequence.Add(new Tuple<int, string, Func<string>>(dataField.SequenceNumber, dataField.Description, d));


            }

            // Sorting by SequenceNumber before insertion fills the dictionary in payload order. A
            // duplicate description throws ArgumentException here, inside the constructor.
            return orderedSequence.OrderBy (k=>k.Item1).ToDictionary(k => k.Item2, v => v.Item3); ;
        }
        #endregion
    }
}
