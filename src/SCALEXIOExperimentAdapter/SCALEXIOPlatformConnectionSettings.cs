/*
 * Presents how a SCALEXIO platform is addressed to automation clients: board name, IP address,
 * alias and identifier. The explicit interface getters marshal through the STAInvoker when called
 * off-thread. Otherwise they set an AutomationFlag for the read and forward to the matching public
 * property. The public properties query the parent's AssignedPlatform through
 * IPlatformInformation.GetPlatformInformation and fall back to defaults. String values become
 * empty when no platform is assigned or when nothing is returned. Identifier instead throws when
 * no platform is assigned, and returns 0 when nothing is returned.
 */
namespace torneTec.SCALEXIOExperimentAdapter
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation;
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
    using torneTec.PlatformAdapterObjects;
    using torneTec.PlatformManagement.Automation;
    using torneTec.PlatformObjects.Common.Resources;

    [ComVisible(true), ComDefaultInterface(typeof(IPmSCALEXIOPlatformConnectionSettings))]
    public class SCALEXIOPlatformConnectionSettings : IPmSCALEXIOPlatformConnectionSettings
    {
        private torneTec.PlatformAdapterObjects.IsAutomatedDelegate IsAutomated;
        private torneTec.PlatformAdapterObjects.IsDisconnectedDelegate IsDisconnected;
        private ExtensionNGBase parent;

        string IPmSCALEXIOPlatformConnectionSettings.BoardName
        {
            get
            {
                // When a thread switch is required, the lambda re-enters this same explicit getter
                // through the invoker's Call, and the result is passed back to the caller.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    return this.m_STAInvoker.Call<string>(new STAInvoker.STACallWrapper<string>(() => ((IPmSCALEXIOPlatformConnectionSettings) this).BoardName));
                }
                // Disposing the flag at the end of the using block limits it to this one read,
                // even if the public property throws.
                using (new AutomationFlag(true))
                {
                    return this.BoardName;
                }
            }
        }

        string IPmSCALEXIOPlatformConnectionSettings.IPAddress
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    return this.m_STAInvoker.Call<string>(new STAInvoker.STACallWrapper<string>(() => ((IPmSCALEXIOPlatformConnectionSettings) this).IPAddress));
                }
                using (new AutomationFlag(true))
                {
                    return this.IPAddress;
                }
            }
        }

        string IPmSCALEXIOPlatformConnectionSettings.AliasName
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    return this.m_STAInvoker.Call<string>(new STAInvoker.STACallWrapper<string>(() => ((IPmSCALEXIOPlatformConnectionSettings) this).AliasName));
                }
                using (new AutomationFlag(true))
                {
                    return this.AliasName;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the string getters above. Here the exception thrown by the
        /// public Identifier property when no platform is assigned reaches the caller through this
        /// path.
        /// </summary>
        int IPmSCALEXIOPlatformConnectionSettings.Identifier
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    return this.m_STAInvoker.Call<int>(new STAInvoker.STACallWrapper<int>(() => ((IPmSCALEXIOPlatformConnectionSettings) this).Identifier));
                }
                using (new AutomationFlag(true))
                {
                    return this.Identifier;
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string AliasName
        {
            get
            {
                // Always returns an empty string; unlike the other properties, it never consults
                // the platform.
                return "";
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string BoardName
        {
            get
            {
                // A missing platform is treated as an unknown name and yields an empty string
                // rather than an error.
                if (this.parent.AssignedPlatform == null)
                {
                    return "";
                }
                // The information arrives as object, and the explicit cast to string throws
                // InvalidCastException if the platform supplies anything other than a string.
                object platformInformation = (this.parent.AssignedPlatform as IPlatformInformation).GetPlatformInformation(PlatformInformation.BoardName);
                if (platformInformation != null)
                {
                    return (string) platformInformation;
                }
                return "";
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string IPAddress
        {
            get
            {
                // Follows the same empty-string fallback as BoardName, applied both when no
                // platform is assigned and when no value is returned.
                if (this.parent.AssignedPlatform == null)
                {
                    return "";
                }
                object platformInformation = (this.parent.AssignedPlatform as IPlatformInformation).GetPlatformInformation(PlatformInformation.IPAddress);
                if (platformInformation != null)
                {
                    return (string) platformInformation;
                }
                return "";
            }
        }

        [System.ComponentModel.Browsable(false)]
        public int Identifier
        {
            get
            {
                // Unlike the string properties, a missing platform is reported as a COMException
                // carrying the not-readable-while-disconnected message, rather than as a default
                // value.
                if (this.parent.AssignedPlatform == null)
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                object platformInformation = (this.parent.AssignedPlatform as IPlatformInformation).GetPlatformInformation(PlatformInformation.Identifier);
                if (platformInformation != null)
                {
                    // Unboxing needs the stored value to be exactly an int; for example, a boxed
                    // long would throw InvalidCastException here.
                    return (int) platformInformation;
                }
                // A null result from the platform is reported as identifier 0.
                return 0;
            }
        }
        /// <summary>
        /// The delegate parameters come disconnected first and automated second, so callers must
        /// pass them in that order.
        /// </summary>
        public SCALEXIOPlatformConnectionSettings(ExtensionNGBase parent, torneTec.PlatformAdapterObjects.IsDisconnectedDelegate isDisconnected, torneTec.PlatformAdapterObjects.IsAutomatedDelegate isAutomated)
        {
            this.parent = parent;
            this.IsAutomated = isAutomated;
            this.IsDisconnected = isDisconnected;
        }
        /// <summary>
        /// Initialised before the constructor body runs and shared by all four explicit getters.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
    }
}
