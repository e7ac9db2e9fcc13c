/*
 * Base implementation of IArraySystem. It holds the descriptive fields shared by array systems and
 * a set of virtual queries that return neutral defaults: empty strings, empty lists or
 * dictionaries, false, zero, null or Unknown. Subclasses such as MELDAVELSystem override the
 * queries their data can answer and inherit the rest. Equality and hashing use only ArrayID and
 * ArrayConfiguration, and GetArrayType turns the configuration text into an ArrayType by matching
 * enum descriptions.
 */
using PredictionSystems.Interfaces;
using PredictionSystems.Models;
using System;
using System.Collections.Generic;
using System.Reflection;
using Utilities;
using CommonSgfEnums;

namespace PredictionSystems
{
    public class ArraySystemBase : IArraySystem
    {
        public List<string> AllAccessories { get; set; } = new List<string>();
        public bool Enabled { get; set; }
        public string Series { get; set; }
        public string ArrayID { get; set; }
        public string ArrayName { get; set; }
        public string DisplayName { get; set; }
        public string ArrayConfiguration { get; set; }
        public string PrimaryAcousticUnitName { get; set; }
        public Dictionary<string, bool> ProductIdAndRearAllowed { get; set; } = new Dictionary<string, bool>();
        public Dictionary<string, string> SupportedModels { get; set; } = new Dictionary<string, string>();
        public int Capacity { get; set; }
        public bool ConfigurablePinPosition { get; set; }
        public bool SharedBaseplates { get; set; }
        public bool IsMixAllowed { get; set; }
        public bool IsAutoSplayDisabled { get; set; }
        /// <summary>
        /// Returned as is by GetDefaultAndMaxArrayCabinetCount unless a subclass overrides it, so
        /// it is null there if it was never set.
        /// </summary>
        public DefaultAndMaxArrayCabinetCount DefaultAndMaxArrayCabinetCount { get; set; }

        public bool AngleCompensationRequired { get; set; }

        #region QF2-216|Gll
        public string HornOrientation { get; set; }
        public double OffAxisAngle { get; set; }
        public double OffAxisVAngle { get; set; }
        public double OffAxisAngleWhenRolledObs90Deg { get; set; }
        public double OffAxisVAngleWhenRolledObs90Deg { get; set; }
        public string GllModelName { get; set; }
        public bool IsPickpointReversed { get; set; }
        #endregion QF2-216|Gll

        public override bool Equals(object obj)
        {
            // Requiring the exact same runtime type keeps a base instance and a subclass instance
            // with the same ID and configuration unequal, so Equals gives the same answer in both
            // directions.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            ArraySystemBase other = (ArraySystemBase)obj;
            // All other fields are ignored: two systems with the same ID and configuration are
            // equal even if their names or accessories differ.
            return this.ArrayID == other.ArrayID &&
                   this.ArrayConfiguration == other.ArrayConfiguration;
        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal objects hash alike when
            // used as dictionary keys or in sets.
            return HashCode.Combine(ArrayID, ArrayConfiguration);
        }
        public virtual string GetDefaultHardwareID()
        {
            return string.Empty;
        }

        public virtual bool HasDefaultBottomFrame()
        {
            return false;
        }
        /// <summary>
        /// Maps the configuration text to an ArrayType by comparing it with enum descriptions.
        /// Unmatched text gives Unknown.
        /// </summary>
        public ArrayType GetArrayType()
        {
            // Starting at Unknown means the catch path below also returns Unknown.
            ArrayType arrayType = ArrayType.Unknown;
            // A null ArrayConfiguration throws at the first Equals; it is logged and Unknown is
            // returned.
            try
            {
                // Each Configuration description is compared in turn, exactly and
                // case-sensitively, and the first match wins; for example, text equal to the
                // GroundStackArray description falls through two branches and gives
                // GroundStackArray.
                if (ArrayConfiguration.Equals(EnumHelper.GetEnumDescription(Configuration.SuspendedArray)))
                {
                    arrayType = ArrayType.SuspendedArray;
                }
                else if (ArrayConfiguration.Equals(EnumHelper.GetEnumDescription(Configuration.SuspendedSubwooferArray)))
                {
                    arrayType = ArrayType.SuspendedSubwooferArray;
                }
                else if (ArrayConfiguration.Equals(EnumHelper.GetEnumDescription(Configuration.GroundStackArray)))
                {
                    arrayType = ArrayType.GroundStackArray;
                }
                else if (ArrayConfiguration.Equals(EnumHelper.GetEnumDescription(Configuration.DistributedSubwooferArray)))
                {
                    // The distributed-subwoofer configuration maps to DistributedSubwooferArray.
                    arrayType = ArrayType.DistributedSubwooferArray;
                }
                else if (ArrayConfiguration.Equals(EnumHelper.GetEnumDescription(Configuration.PointSource)))
                {
                    arrayType = ArrayType.PointSource;
                }
                else
                {
                    arrayType = ArrayType.Unknown;
                }
            }
            catch (Exception e)
            {
                // The null-conditional guards the logged method name; the exception is not
                // rethrown, so callers always receive an ArrayType.
                PredictionLogger.Error(e, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return arrayType;
        }
        public virtual IList<string> GetDefaultSpeakerPresets()
        {
            return new List<string>();
        }
        public virtual string GetDefaultPresetID()
        {
            return string.Empty;
        }
        public virtual string GetAmplifierType()
        {
            return string.Empty;
        }

        /// <summary>
        /// Defaults to the description text of CGMode.Unknown, not an empty string.
        /// </summary>
        public virtual string GetDefaultCircuitGroup()
        {
            return EnumHelper.GetEnumDescription(CGMode.Unknown);
        }

        public virtual string GetSpeakerPresetID(string presetValue)
        {
            return string.Empty;
        }
        public virtual string GetDefaultHardwareName()
        {
            return string.Empty;
        }
        public virtual string GetDefaultExtensionBarLocation()
        {
            return string.Empty;
        }
        public virtual string GetDefaultExtensionBarPosition()
        {
            return string.Empty;
        }
        public virtual bool HasDefaultExtensionBar()
        {
            return false;
        }

        public virtual List<string> GetDefaultHardwareNames()
        {
            return new List<string>();
        }

        public virtual List<string> GetDefaultExtensionBarPostions()
        {
            return new List<string>();
        }

        public virtual string GetDefaultFrameOrientation()
        {
            return string.Empty;
        }

        public virtual int GetDefaultExtensionBarCount()
        {
            return 0;
        }

        public virtual List<string> GetDefaultExtensionBarLocations()
        {
            return new List<string>();
        }

        public virtual List<string> GetDefaultBottomFrameOptions()
        {
            return new List<string>();
        }

        public virtual List<string> GetDefaultPullBackOptions()
        {
            return new List<string>();
        }

        public virtual List<string> GetAllArrayFrameIDs()
        {
            return new List<string>();
        }

        /// <summary>
        /// Null is the neutral default here, matching the nullable FrameBarCount stored on frames
        /// and base plates.
        /// </summary>
        public virtual int? GetDefaultFrameBarCount()
        {
            return null;
        }
        public virtual Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray()
        {
            return new Dictionary<string, UnitTypeProductIdModel>();
        }

        public virtual Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray(bool isCasterAdded)
        {
            return new Dictionary<string, UnitTypeProductIdModel>();
        }
        /// <summary>
        /// The base returns an empty list whatever the flag.
        /// </summary>
        public virtual List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(bool isMixedWithIdenticalSpeaker = false)
        {
            return new List<PresetAndCircuitGroupingModel>();
        }

        /// <summary>
        /// Unlike the other defaults, this one returns stored state rather than a constant.
        /// </summary>
        public virtual DefaultAndMaxArrayCabinetCount GetDefaultAndMaxArrayCabinetCount()
        {
            return DefaultAndMaxArrayCabinetCount;
        }

        public virtual List<string> GetIdenticalSpeakerIds()
        {
            return new List<string>();
        }

        public virtual string GetPullbackFrameId(string pullbackName)
        {
            return string.Empty;
        }

        /// <summary>
        /// Unknown is the neutral suspension type for systems that define no frames.
        /// </summary>
        public virtual ArrayFrameSuspensionType GetDefaultArrayFrameSuspensionType()
        {
            return ArrayFrameSuspensionType.Unknown;
        }

        public virtual bool GetDefaultIsRC500Compatible()
        {
            return false;
        }
    }
}
