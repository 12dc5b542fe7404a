/*
 * Presents read-only hardware facts of a SCALEXIO board to automation clients: product version,
 * frequency, CPU, RAM size and flash drive size. Each explicit interface getter first asks the
 * STAInvoker whether it is on the wrong thread, and if so re-runs itself through the invoker.
 * Otherwise it sets an AutomationFlag for the duration of the read and forwards to the matching
 * public property. Each public property calls the IsDisconnected delegate supplied at construction
 * and throws a COMException while disconnected. When connected, it reads the value from the
 * BoardHardware of the parent's automation facade, cast to IPmSCALEXIOPlatform.
 */
namespace torneTec.SCALEXIOExperimentAdapter
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation;
    using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
    using torneTec.Common.MessageHandler;
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
    using torneTec.PlatformAdapterObjects;
    using torneTec.PlatformManagement.Automation;
    using torneTec.PlatformObjects.Common.Resources;

    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [ComVisible(true), ComDefaultInterface(typeof(IPmSCALEXIOHardwareInformation))]
    public class SCALEXIOHardwareInformation : IPmSCALEXIOHardwareInformation
    {
        private torneTec.PlatformAdapterObjects.IsAutomatedDelegate IsAutomated;
        /// <summary>
        /// Called on every public property read to decide whether the board may be read at all.
        /// </summary>
        private torneTec.PlatformAdapterObjects.IsDisconnectedDelegate IsDisconnected;
        /// <summary>
        /// Supplies AssignedAutomationFacade, whose BoardHardware holds the actual values returned
        /// here.
        /// </summary>
        private ExtensionNGBase Parent;

        string IPmSCALEXIOHardwareInformation.ProductVersion
        {
            get
            {
                // When a thread switch is required, the lambda calls this same explicit getter
                // again through the invoker's Call. The value produced there is returned to the
                // original caller.
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call<string>(new STAInvoker.STACallWrapper<string>(() => ((IPmSCALEXIOHardwareInformation) this).ProductVersion));
                }
                // The using block disposes the AutomationFlag as soon as the read finishes,
                // including when the public property throws, so the flag covers only this single
                // read.
                using (new AutomationFlag(true))
                {
                    return this.ProductVersion;
                }
            }
        }
        /// <summary>
        /// Uses the same marshal-then-flag pattern as ProductVersion; only the value type differs.
        /// CPU, RAMSize and FlashDriveSize below repeat it unchanged.
        /// </summary>
        double IPmSCALEXIOHardwareInformation.Frequency
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    return this.m_STAInvoker.Call<double>(new STAInvoker.STACallWrapper<double>(() => ((IPmSCALEXIOHardwareInformation) this).Frequency));
                }
                using (new AutomationFlag(true))
                {
                    return this.Frequency;
                }
            }
        }

        string IPmSCALEXIOHardwareInformation.CPU
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    return this.m_STAInvoker.Call<string>(new STAInvoker.STACallWrapper<string>(() => ((IPmSCALEXIOHardwareInformation) this).CPU));
                }
                using (new AutomationFlag(true))
                {
                    return this.CPU;
                }
            }
        }

        int IPmSCALEXIOHardwareInformation.RAMSize
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    return this.m_STAInvoker.Call<int>(new STAInvoker.STACallWrapper<int>(() => ((IPmSCALEXIOHardwareInformation) this).RAMSize));
                }
                using (new AutomationFlag(true))
                {
                    return this.RAMSize;
                }
            }
        }

        int IPmSCALEXIOHardwareInformation.FlashDriveSize
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    return this.m_STAInvoker.Call<int>(new STAInvoker.STACallWrapper<int>(() => ((IPmSCALEXIOHardwareInformation) this).FlashDriveSize));
                }
                using (new AutomationFlag(true))
                {
                    return this.FlashDriveSize;
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string CPU
        {
            get
            {
                // The guard runs before the automation facade is touched. A disconnected board
                // therefore yields a COMException with the not-readable-while-disconnected message
                // instead of a value. The same guard precedes each public property of this class.
                if (this.IsDisconnected())
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                // The direct cast throws InvalidCastException if the parent's automation facade
                // does not implement IPmSCALEXIOPlatform.
                return ((IPmSCALEXIOPlatform) this.Parent.AssignedAutomationFacade).BoardHardware.CPU;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public int FlashDriveSize
        {
            get
            {
                if (this.IsDisconnected())
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                return ((IPmSCALEXIOPlatform) this.Parent.AssignedAutomationFacade).BoardHardware.FlashDriveSize;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public double Frequency
        {
            get
            {
                if (this.IsDisconnected())
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                return ((IPmSCALEXIOPlatform) this.Parent.AssignedAutomationFacade).BoardHardware.Frequency;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string ProductVersion
        {
            get
            {
                if (this.IsDisconnected())
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                return ((IPmSCALEXIOPlatform) this.Parent.AssignedAutomationFacade).BoardHardware.ProductVersion;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public int RAMSize
        {
            get
            {
                if (this.IsDisconnected())
                {
                    throw new COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                return ((IPmSCALEXIOPlatform) this.Parent.AssignedAutomationFacade).BoardHardware.RAMSize;
            }
        }
        /// <summary>
        /// Only stores the collaborators. Nothing is read from the board until a property is
        /// accessed, so the connection state is checked at read time, not at construction.
        /// </summary>
        public SCALEXIOHardwareInformation(ExtensionNGBase parent, torneTec.PlatformAdapterObjects.IsDisconnectedDelegate disconnected, torneTec.PlatformAdapterObjects.IsAutomatedDelegate automated)
        {
            this.IsDisconnected = disconnected;
            this.IsAutomated = automated;
            this.Parent = parent;
        }
        /// <summary>
        /// Created by the field initializer, so it already exists when the constructor body runs
        /// and is shared by all five explicit getters.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
    }
}
