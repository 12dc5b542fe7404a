/*
 * This file is used for any platform specific extensions for general settings.
 * Example: "StartBehavior"
 */

using System.ComponentModel;
using System.Runtime.InteropServices;

using torneTec;
using torneTec.Common.Serialization;
using torneTec.PlatformAdapterObjects;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.PlatformObjects.RDV.Resources;
using torneTec.PlatformManagement.Automation;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization;
using torneTec.Common;
using torneTec.PlatformManagement.Foundation;

using torneTec.Common.Automation;
using System;

namespace torneTec.SCALEXIOExperimentAdapter
{
    /// <summary>
    /// Class to implement the extension interface <see cref="T:torneTec.PlatformManagement.Automation.IPmSCALEXIOGeneralSettings"/>.
    /// </summary>
    /// <remarks>
    /// For more details please see general documentation for
    /// classes who are located under namespace torneTec.PlatformAdapterObjects
    /// </remarks>
    // Associate COM interface IPmSCALEXIOGeneralSettings as default COM interface
    [ComVisible(true)]
    [ComDefaultInterfaceAttribute(typeof(IPmSCALEXIOGeneralSettings))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SCALEXIOGeneralSettings : GeneralSettings, IPmSCALEXIOGeneralSettings
    {
        /// <summary>
        /// Moves automation calls onto the STA thread when they arrive from another thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Constant for serialization of <see cref="P:torneTec.PlatformManagement.Automation.IPmSCALEXIOGeneralSettings.StartRealtimeApplicationAfterLoading"/>.
        /// </summary>
        public const string DS_SERIALIZE_VALUES_STARTRTA = "StartRTA";

        /// <summary>
        /// Constant for serialization of <see cref="P:torneTec.PlatformManagement.Automation.IPmSCALEXIOGeneralSettings.EnforceStartingRealtimeApplication"/>.
        /// </summary>
        public const string DS_SERIALIZE_VALUES_STARTRTAENFORCE = "EnforceStartingRTA";

        /// <summary>
        /// Constant for section of <see cref="P:torneTec.PlatformManagement.Automation.IPmSCALEXIOGeneralSettings.StartRealtimeApplicationAfterLoading"/>.
        /// </summary>
        public const string DS_NAME_STARTAPPLICATIONAFTERLOAD = "StartingApplicationAfterLoad";

        /// <summary>
        /// Constant for section of <see cref="P:torneTec.PlatformManagement.Automation.IPmSCALEXIOGeneralSettings.EnforceStartingRealtimeApplication"/>,
        /// </summary>
        public const string DS_NAME_ENFORCESTARTINGRTA = "EnforceStartingRealtimeApplication";

        /// <summary>
        /// Both start options default to true until they are set or read from a platform file.
        /// </summary>
        private bool bStartingApplicationAfterLoad = true;
        private bool bEnforceStartingRealtimeApplication = true;
        /// <summary>
        /// Null for copies made by CreateCopyGeneralSettings, so editing a copy never marks the
        /// platform dirty.
        /// </summary>
        private ExtensionNGBase Parent;

        /// <summary>
        /// Constructor of class SCALEXIOGeneralSettings.
        /// </summary>
        /// <param name="disconnected">Callback delegate of method IsDisconnected. For more details see documentation of 
        /// corresponding adapter class.</param>
        /// <param name="automated">Callback delegate of method IsAutomated. For more details see documentation of 
        /// corresponding adapter class.</param>
        /// <param name="parent">Implementation of <see cref="ExtensionNGBase"/> class. If it is not null it must reference to the corresponding extension
        /// object which is the aggregator of this class. In this case the dirty-flag of the platform will be set automatically after
        /// the platform object was modified via automation.</param>
        public SCALEXIOGeneralSettings(IsDisconnectedDelegate disconnected, IsAutomatedDelegate automated, ExtensionNGBase parent) :
            base(disconnected, automated, parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Compare equality of two SCALEXIOGeneralSettings objects regarding all public properties.
        /// </summary>
        public override bool Equals(object obj)
        {
            // An obj that is not SCALEXIOGeneralSettings reaches the comparer as null.
            var comparer = new UniversalPropertyComparer<SCALEXIOGeneralSettings>();
            return comparer.Equals(this, obj as SCALEXIOGeneralSettings);
        }

        /// <summary>
        /// Create a copy of the current SCALEXIOGeneralSettings object. Changes of this object does not affect
        /// the current object.
        /// </summary>
        /// <returns>The copy of the current SCALEXIOGeneralSettings.</returns>
        public override GeneralSettings CreateCopyGeneralSettings()
        {
            // The null parent detaches the copy: changes to it never call CheckIsPlatformDirty.
            return new SCALEXIOGeneralSettings(IsDisconnected, IsAutomated, null)
            {
                bStartingApplicationAfterLoad = this.bStartingApplicationAfterLoad,
                bEnforceStartingRealtimeApplication = this.bEnforceStartingRealtimeApplication,
                StartOnlineCalibrationBehavior = this.StartOnlineCalibrationBehavior,
            };
        }

        /// <summary>
        /// Restores the SCALEXIOGeneralSettings from a given SCALEXIOGeneralSettings.
        /// </summary>
        /// <param name="copyGeneralSettings">Copy to restore the properties from</param>
        public override void RestoreGeneralSettingsFromCopy(GeneralSettings copyGeneralSettings)
        {
            var copy = copyGeneralSettings as SCALEXIOGeneralSettings;
            // A copy of another settings type is ignored, and all values stay unchanged.
            if (copy != null)
            {
                this.bStartingApplicationAfterLoad = copy.bStartingApplicationAfterLoad;
                this.bEnforceStartingRealtimeApplication = copy.bEnforceStartingRealtimeApplication;
                StartOnlineCalibrationBehavior = copy.StartOnlineCalibrationBehavior;
            }
        }

        /// <summary>
        /// Last Action behavior after going online
        /// </summary>
        [Browsable(true)]
        public override OnlineCalibrationBehavior StartOnlineCalibrationBehavior
        {
            get { return base.StartOnlineCalibrationBehavior; }
            set { base.StartOnlineCalibrationBehavior = value; }
        }

        /// <summary>
        /// Indicates if the RTA application should be started automatically after loading.
        /// </summary>
        [LocalizableCategoryAttribute(@"IDS_CATEGORY_GENERAL_SETTINGS", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase", -10000)]
        [LocalizableDisplayNameAttribute("IDS_DISPLAY_NAME_START_APPLICATION_BEHAVIOR", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
        [DependencyInvokeBinding("GeneralSettingsModeEditable", true)]
        [HelpID((12 << 22) + 16413)]
        [LocalizableDescriptionAttribute("IDS_DESCRIPTION_START_APPLICATION_BEHAVIOR", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
        [SortOrderAttribute(-10200)]
        [Browsable(true)]
        public bool StartRealtimeApplicationAfterLoading
        {
            get { return bStartingApplicationAfterLoad; }
            set
            {
                // Edits are accepted only while disconnected. The dirty check must run before the
                // assignment, because it compares the old value with the new one.
                if (IsDisconnected())
                {
                    if (Parent != null)
                    {
                        Parent.CheckIsPlatformDirty(DS_NAME_STARTAPPLICATIONAFTERLOAD, bStartingApplicationAfterLoad, value);
                    }

                    bStartingApplicationAfterLoad = value;
                    OnPropertyChanged();
                }
                else
                {
                    // While connected, automation callers get a COMException. Writes from other
                    // callers are dropped silently and the value stays unchanged.
                    if (IsAutomated())
                        throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_WRITABLE_WHILE_CONNECTED);
                }
            }
        }

        /// <summary>
        /// Indicates if the RTA application should be started automatically at connection step.
        /// </summary>
        [LocalizableCategoryAttribute(@"IDS_CATEGORY_GENERAL_SETTINGS", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase", -10000),
        LocalizableDescriptionAttribute("IDS_DESCRIPTION_START_APPLICATION_AT_ONLINE", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase"),
        HelpID((12 << 22) + 159744),
        Browsable(true),
        LocalizableDisplayNameAttribute("IDS_DISPLAY_NAME_START_APPLICATION_AT_ONLINE", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase"),
        DependencyInvokeBinding("GeneralSettingsModeEditable", true),
        SortOrderAttribute(-10250)
        ]
        public bool EnforceStartingRealtimeApplication
        {
            get { return bEnforceStartingRealtimeApplication; }
            set
            {
                // Same rules as StartRealtimeApplicationAfterLoading: dirty check before
                // assignment, an exception under automation, a silent drop otherwise.
                if (IsDisconnected())
                {
                    if (Parent != null)
                    {
                        Parent.CheckIsPlatformDirty(DS_NAME_ENFORCESTARTINGRTA, bEnforceStartingRealtimeApplication, value);
                    }

                    bEnforceStartingRealtimeApplication = value;
                    OnPropertyChanged();
                }
                else
                {
                    if (IsAutomated())
                        throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_WRITABLE_WHILE_CONNECTED);
                }
            }
        }

        /// <summary>
        /// Indicates if some general settings are editable in current state. Used for
        /// property grid binding and can be ignored by the outside world.
        /// </summary>
        [Browsable(false)]
        public bool GeneralSettingsModeEditable
        {
            // Named by the DependencyInvokeBinding attributes of both start options. It is true
            // exactly while disconnected.
            get { return IsDisconnected(); }
        }

        /// <summary>
        /// Throws if the configuration is currently locked by the automation environment.
        /// </summary>
        private static void CheckConfigurationAllowed()
        {
            // Expects a two-element object array holding a bool flag and a message.
            object[] data = AppDomain.CurrentDomain.GetData("torneTec.PlatformManagement.Automation.ConfigurationAllowed") as object[];
            // Throws only when the flag is false and a message string is present. A missing entry,
            // any other shape or a null message lets configuration go ahead.
            if (data != null && data.Length == 2 && data[0] is bool && !(bool)data[0])
            {
                string message = data[1] as string;
                if (message != null)
                    throw new InvalidOperationException(message);
            }
        }

        #region IPmSCALEXIOGeneralSettings Members
        #region StartRealtimeApplicationAfterLoading

        bool IPmSCALEXIOGeneralSettings.StartRealtimeApplicationAfterLoading
        {
            get
            {
                // A call from another thread re-enters this same member through the invoker on the
                // STA thread, where the branch below runs.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> call = () => ((IPmSCALEXIOGeneralSettings)this).StartRealtimeApplicationAfterLoading;
                    return m_STAInvoker.Call<bool>(call);
                }
                // AutomationFlag(true) covers the read and is disposed even when the property
                // throws.
                using (new AutomationFlag(true)) { return StartRealtimeApplicationAfterLoading; }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> call = v => ((IPmSCALEXIOGeneralSettings)this).StartRealtimeApplicationAfterLoading = v;
                    m_STAInvoker.Call<bool>(call, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // Runs before the assignment, so a locked configuration throws before any
                    // value or dirty state changes.
                    CheckConfigurationAllowed();
                    StartRealtimeApplicationAfterLoading = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Follows the same marshalling and AutomationFlag pattern as
        /// StartRealtimeApplicationAfterLoading.
        /// </summary>
        OnlineCalibrationBehavior IPmSCALEXIOGeneralSettings.StartOnlineCalibrationBehavior
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<OnlineCalibrationBehavior> call = () => ((IPmSCALEXIOGeneralSettings)this).StartOnlineCalibrationBehavior;
                    return m_STAInvoker.Call<OnlineCalibrationBehavior>(call);
                }
                using (new AutomationFlag(true)) { return StartOnlineCalibrationBehavior; }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<OnlineCalibrationBehavior> call = v => ((IPmSCALEXIOGeneralSettings)this).StartOnlineCalibrationBehavior = v;
                    m_STAInvoker.Call<OnlineCalibrationBehavior>(call, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    CheckConfigurationAllowed();
                    StartOnlineCalibrationBehavior = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Marshalled like the properties above. On the STA thread it calls
        /// SupportsStartOnlineCalibrationBehavior under AutomationFlag(true).
        /// </summary>
        bool IPmSCALEXIOGeneralSettings.SupportsStartOnlineCalibrationBehavior(OnlineCalibrationBehavior behavior)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, OnlineCalibrationBehavior> call = b => ((IPmSCALEXIOGeneralSettings)this).SupportsStartOnlineCalibrationBehavior(b);
                return m_STAInvoker.Call<bool, OnlineCalibrationBehavior>(call, behavior);
            }
            using (new AutomationFlag(true)) { return SupportsStartOnlineCalibrationBehavior(behavior); }
        }

        /// <summary>
        /// Implementation of <see cref="GeneralSettings.IsValidEnumValue"/>. Checks if an enum value
        /// of an enum property is a valid one ore not. Used by the PropertyGrid/RtMon.
        /// </summary>
        /// <param name="propertyName">Name of the enum property. For now only for "StartOnlineCalibrationBehavior"
        /// the check will work otherwise it just calls the base class method and returns the same check result. On new platforms
        /// all enum properties should be checked in this method.</param>
        /// <param name="enumType">Enum type of the property.</param>
        /// <param name="enumValue">Enum value which should be checked whether the property can has this value</param>
        /// <returns>True = valid enum value, false = invalid enum value and the property can not have this value</returns>
        public override bool IsValidEnumValue(string propertyName, Type enumType, object enumValue)
        {
            // Only this property gets a platform-specific list of allowed values. Every other
            // property uses the base check.
            if (propertyName == "StartOnlineCalibrationBehavior")
            {
                // Any value outside the five listed cases is reported invalid, including undefined
                // numeric values.
                switch ((OnlineCalibrationBehavior)enumValue)
                {
                    case OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorPreserveRAMPage:
                    case OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorUseFlashPageAlways:
                    case OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorIgnoreFlashPage:

                    case OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorErrorMessage:
                    case OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorAskUserForAction:
                        return true;
                    default:
                        return false;
                }
            }
            else
                return base.IsValidEnumValue(propertyName, enumType, enumValue);
        }


        #region Serializing General Settings

        /// <summary>
        /// Serialize the specific member data object of this class (Extension).
        /// </summary>
        /// <remarks>
        /// This method must be implemented in the specific extension. In case of 
        /// successfully serialization it shall return true, otherwise the return value must be false.
        /// To use the <paramref name="stream"/> the <see cref="torneTec.Common.Serialization.IDSSerializeExt"/>.
        /// WriteData-method of the platform adapter serialize stream must be used:
        ///   IDSSerializeExt serializeStream = stream as IDSSerializeExt;
        ///   if (serializeStream != null)
        ///   {            
        ///       serializeStream.WriteData(...);
        ///   }
        /// </remarks>
        /// <param name="stream">Serialize stream to save persistence data.</param>
        /// <returns>True = successfully serialized, otherwise false</returns>
        protected override bool SerializeMemberGeneralSettings(object stream)
        {
            bool bRet = base.SerializeMemberGeneralSettings(stream);
            IDSSerializeExt serializeStream = stream as IDSSerializeExt;

            // Nothing is written unless the base wrote its part and the stream supports
            // IDSSerializeExt. A base failure is returned unchanged. Booleans are stored as 1 or
            // 0.
            if (bRet && serializeStream != null)
            {
                // Start RTA after loading
                serializeStream.WriteData(DS_SERIALIZE_VALUES_STARTRTA, bStartingApplicationAfterLoad ? 1 : 0);

                // Enforce start RTA after connection
                serializeStream.WriteData(DS_SERIALIZE_VALUES_STARTRTAENFORCE, bEnforceStartingRealtimeApplication ? 1 : 0);
                bRet = true;
            }
            return bRet;
        }
        /// <summary>
        /// De-serialize the specific member data object of this class (Extension).
        /// </summary>
        /// <remarks>
        /// This method must be implemented in the specific extension. In case of 
        /// successfully de-serialization it shall return true, otherwise the return value must be false.
        /// To use the <paramref name="stream"/> the <see cref="torneTec.Common.Serialization.IDSSerializeExt"/>.
        /// ReadData-method of the platform adapter serialize stream must be used:
        ///   IDSSerializeExt serializeStream = stream as IDSSerializeExt;
        ///   if (serializeStream != null)
        ///   {            
        ///       serializeStream.ReadData(...);
        ///   }
        /// </remarks>
        /// <param name="stream">Serialize stream to read persistence data from.</param>
        /// <returns>True = successfully de-serialized, otherwise false</returns>
        protected override bool DeserializeMemberGeneralSettings(object stream)
        {
            bool bRet = base.DeserializeMemberGeneralSettings(stream);
            IDSSerializeExt serializeStream = stream as IDSSerializeExt;

            // Values arrive as strings. A missing entry keeps the current value and still counts
            // as success.
            if (bRet && serializeStream != null)
            {
                string section = DS_SERIALIZE_VALUES_STARTRTA;
                object oValue;
                int intValue = 0;

                // Start RTA after loading
                serializeStream.ReadData(ref section, out oValue);
                if (oValue != null)
                {

                    // An unparsable value returns false and skips reading the enforce option. Only
                    // exactly 1 means true here, so "2" reads as false.
                    bRet = Int32.TryParse((String)oValue, out intValue);
                    if (bRet)
                        bStartingApplicationAfterLoad = intValue == 1;
                }

                if (bRet)
                {
                    // Enforce start RTA after connection
                    section = DS_SERIALIZE_VALUES_STARTRTAENFORCE;
                    oValue = null;
                    serializeStream.ReadData(ref section, out oValue);
                    if (oValue != null)
                    {
                        bRet = Int32.TryParse((String)oValue, out intValue);
                        if (bRet)
                            bEnforceStartingRealtimeApplication = intValue == 1;
                    }
                }
            }
            return bRet;
        }
        /// <summary>
        /// De-serialize given section and its value to set the specific member data object of this class (Extension).
        /// </summary>
        /// <remarks>
        /// This method will be called by the framework when an entry was read from the platform file.
        /// </remarks>
        /// <param name="section">Name of the entry read from the platform file.</param>
        /// <param name="sValue">Value of the entry read from the platform file.</param>
        protected override void DeserializePlatformGeneralSettings(String section, String sValue)
        {
            // Call base class
            base.DeserializePlatformGeneralSettings(section, sValue);

            //Deserialize portion of the specific properties.
            int intValue = 0;
            bool bValueOK = false;

            switch (section)
            {
                case DS_NAME_STARTAPPLICATIONAFTERLOAD:
                    {
                        // Unlike the stream path, any nonzero integer means true here: "2" reads
                        // as true and "0" as false.
                        bValueOK = Int32.TryParse(sValue, out intValue);

                        // An unparsable value leaves the current setting unchanged and raises no
                        // error.
                        if (!bValueOK)
                            break;
                        bStartingApplicationAfterLoad = intValue != 0;
                    }
                    break;

                case DS_NAME_ENFORCESTARTINGRTA:
                    {
                        bValueOK = Int32.TryParse(sValue, out intValue);
                        if (!bValueOK)
                            break;

                        bEnforceStartingRealtimeApplication = intValue != 0;
                    }
                    break;
                // Sections this class does not own were already handled by the base call.
                default:
                    return;
            }
        }
        #endregion
    }
}
