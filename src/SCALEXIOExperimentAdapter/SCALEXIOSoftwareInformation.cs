/*
 * This file is used for any platform specific extensions for SW informations.
 */

using System.ComponentModel;
using System.Runtime.InteropServices;

using torneTec;
using torneTec.Common.Automation;
using torneTec.PlatformAdapterObjects;
using torneTec.PlatformObjects.Common.Resources;
using torneTec.PlatformManagement.Automation;

namespace torneTec.SCALEXIOExperimentAdapter
{
    /// <summary>
    /// Class to implement the extension interface <see cref="T:torneTec.PlatformManagement.Automation.IPmSCALEXIOSoftwareInformation"/>.
    /// </summary>
    /// <remarks>
    /// For more details please see general documentation for
    /// classes who are located under namespace torneTec.PlatformAdapterObjects
    /// </remarks>
    // Associate COM interface IPmSCALEXIOSoftwareInformation as default COM interface
    [ComVisible(true), ComDefaultInterfaceAttribute(typeof(IPmSCALEXIOSoftwareInformation))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SCALEXIOSoftwareInformation :
        IPmSCALEXIOSoftwareInformation
    {
        /// <summary>
        /// Each explicit interface getter below asks this invoker whether the call must be
        /// marshalled; if so it hands a lambda to Call, and otherwise the getter runs its body
        /// directly on the current thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// Every public getter calls this delegate on each read, so it must be set by the
        /// constructor before any property is accessed; when it returns true the getter throws a
        /// COMException instead of touching the platform.
        /// </summary>
        private IsDisconnectedDelegate IsDisconnected;
        /// <summary>
        /// Source of all version strings: its AssignedAutomationFacade is cast to
        /// IPmSCALEXIOPlatform and its Software object is read. No value is cached here, so every
        /// connected read goes back to the facade.
        /// </summary>
        private ExtensionNGBase Parent;
        IsAutomatedDelegate IsAutomated;



        #region IPmSCALEXIOSoftwareInformation Members

        #region FirmwareVersion 
        /// <summary>
        /// Automation entry point for the firmware version; the public FirmwareVersion property
        /// further down does the actual lookup.
        /// </summary>
        string IPmSCALEXIOSoftwareInformation.FirmwareVersion
        {
            get
            {
                // When marshalling is needed, the lambda calls this same interface getter again
                // through the interface cast, so the second pass finds InvokeRequired false and
                // takes the direct path. Calling the public property in the lambda instead would
                // skip the AutomationFlag scope.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = () => ((IPmSCALEXIOSoftwareInformation)this).FirmwareVersion;
                    return m_STAInvoker.Call<string>(call);
                }
                // The AutomationFlag is created before the public getter runs and disposed by the
                // using block even if the getter throws, for example while disconnected.
                using (new AutomationFlag(true)) { return FirmwareVersion; }
            }
        }


        #endregion
        #region LastFirmwareUpdate 
        /// <summary>
        /// Same marshal-then-flag pattern as FirmwareVersion, forwarding to the public
        /// LastFirmwareUpdate.
        /// </summary>
        string IPmSCALEXIOSoftwareInformation.LastFirmwareUpdate
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = () => ((IPmSCALEXIOSoftwareInformation)this).LastFirmwareUpdate;
                    return m_STAInvoker.Call<string>(call);
                }
                using (new AutomationFlag(true)) { return LastFirmwareUpdate; }
            }
        }
        #endregion

        #region FPGAVersion 
        /// <summary>
        /// Same pattern, forwarding to the public FPGAVersion.
        /// </summary>
        string IPmSCALEXIOSoftwareInformation.FPGAVersion
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = () => ((IPmSCALEXIOSoftwareInformation)this).FPGAVersion;
                    return m_STAInvoker.Call<string>(call);
                }
                using (new AutomationFlag(true)) { return FPGAVersion; }
            }
        }
        #endregion
        #region LastFPGAUpdate 
        /// <summary>
        /// Same pattern, forwarding to the public LastFPGAUpdate.
        /// </summary>
        string IPmSCALEXIOSoftwareInformation.LastFPGAUpdate
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = () => ((IPmSCALEXIOSoftwareInformation)this).LastFPGAUpdate;
                    return m_STAInvoker.Call<string>(call);
                }
                using (new AutomationFlag(true)) { return LastFPGAUpdate; }
            }
        }
        #endregion
        #region FPGACoreVersion 
        /// <summary>
        /// Same pattern, forwarding to the public FPGACoreVersion.
        /// </summary>
        string IPmSCALEXIOSoftwareInformation.FPGACoreVersion
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = () => ((IPmSCALEXIOSoftwareInformation)this).FPGACoreVersion;
                    return m_STAInvoker.Call<string>(call);
                }
                using (new AutomationFlag(true)) { return FPGACoreVersion; }
            }
        }
        #endregion

        #region BIOSVersion 
        /// <summary>
        /// Same pattern, forwarding to the public BIOSVersion.
        /// </summary>
        string IPmSCALEXIOSoftwareInformation.BIOSVersion
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> call = () => ((IPmSCALEXIOSoftwareInformation)this).BIOSVersion;
                    return m_STAInvoker.Call<string>(call);
                }
                using (new AutomationFlag(true)) { return BIOSVersion; }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Firmware (Operating system)
        /// </summary>
        [Browsable(false)]
        public string FirmwareVersion
        {
            get
            {
                // Reading while disconnected fails with the not-readable message instead of
                // returning an empty or stale string; only a connected platform is asked for the
                // value.
                if (IsDisconnected())
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                else
                    return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Software.FirmwareVersion;
            }
        }

        /// <summary>
        /// Last firmware (Operating system) update time stamp in human readable form.
        /// </summary>
        [Browsable(false)]
        public string LastFirmwareUpdate
        {
            get
            {
                // Same guard as FirmwareVersion; the time stamp text is returned exactly as the
                // platform's Software object gives it.
                if (IsDisconnected())
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                else
                    return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Software.LastFirmwareUpdate;
            }
        }


        /// <summary>
        /// FPGA firmware
        /// </summary>
        [Browsable(false)]
        public string FPGAVersion
        {
            get
            {
                // Same disconnected guard; when connected, the value comes straight from the
                // platform's Software object.
                if (IsDisconnected())
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                else
                    return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Software.FPGAVersion;
            }
        }

        /// <summary>
        /// Last FPGA firmware update time stamp in human readable form.
        /// </summary>
        [Browsable(false)]
        public string LastFPGAUpdate
        {
            get
            {
                // Same disconnected guard; the FPGA update time stamp is passed through unchanged.
                if (IsDisconnected())
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                else
                    return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Software.LastFPGAUpdate;
            }
        }

        /// <summary>
        /// FPGA core version
        /// </summary>
        [Browsable(false)]
        public string FPGACoreVersion
        {
            get
            {
                // Same disconnected guard; the core version is read fresh from the facade on every
                // call.
                if (IsDisconnected())
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                else
                    return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Software.FPGACoreVersion;
            }
        }
        /// <summary>
        /// BIOS version
        /// </summary>
        [Browsable(false)]
        public string BIOSVersion
        {
            get
            {
                // Same disconnected guard; the BIOS version is read through the same facade cast
                // as the other properties.
                if (IsDisconnected())
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                else
                    return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Software.BIOSVersion;
            }
        }
        /// <summary>
        /// Constructor of class SCALEXIOSoftwareInformation.
        /// </summary>
        /// <param name="parent">The parent object that uses this instance.</param>
        /// <param name="disconnected">Callback delegate of method IsDisconnected. For more details see documentation of 
        /// corresponding adapter class.</param>
        /// <param name="automated">Callback delegate of method IsAutomated. For more details see documentation of 
        /// corresponding adapter class.</param>
        public SCALEXIOSoftwareInformation(ExtensionNGBase parent, IsDisconnectedDelegate disconnected, IsAutomatedDelegate automated)
        {
            // The constructor checks none of its arguments for null. A null disconnected delegate
            // fails on the first property read, and a null parent fails only on a read made while
            // connected.
            this.IsDisconnected = disconnected;
            this.IsAutomated = automated;
            this.Parent = parent;
        }
    }
}
