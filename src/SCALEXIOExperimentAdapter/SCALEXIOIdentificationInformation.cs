/*
 * Exposes the identification data of a platform (board name and type, numeric identifier, IP and
 * MAC address) both as plain properties and through the explicit
 * IPmSCALEXIOIdentificationInformation interface used by automation clients. Each explicit
 * interface getter either re-issues itself through an STAInvoker when InvokeRequired is true, or
 * sets an AutomationFlag and forwards to the matching public property. Each public property first
 * asks the injected IsDisconnected delegate and throws a COMException while disconnected.
 * Otherwise it reads the value live from the Identification object of the parent's
 * AssignedAutomationFacade, so nothing is cached here.
 */
namespace torneTec.SCALEXIOExperimentAdapter
{
    using torneTec.Common.Automation;
    using torneTec.PlatformAdapterObjects;
    using torneTec.PlatformManagement.Automation;
    using torneTec.PlatformObjects.Common.Resources;

    /// <summary>
    /// This class represents the identification information of an SCALEXIO platform.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IPmSCALEXIOIdentificationInformation))]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class SCALEXIOIdentificationInformation : IPmSCALEXIOIdentificationInformation
    {
        /// <summary>
        /// Source of every value: its AssignedAutomationFacade is fetched again on each property
        /// read, so a facade replaced on the parent is seen at the next access.
        /// </summary>
        private ExtensionNGBase Parent;

        /// <summary>
        /// Called at the start of each public getter. A null delegate passed to the constructor
        /// surfaces as a NullReferenceException on the first property read, not at construction.
        /// </summary>
        private IsDisconnectedDelegate IsDisconnected;

        private IsAutomatedDelegate IsAutomated;

        /// <summary>
        /// One invoker per instance, created in the constructor and used by all five explicit
        /// getters to decide whether the call must be marshalled.
        /// </summary>
        private STAInvoker m_STAInvoker;
        /// <summary>
        /// Initializes a new instance of the <see cref="SCALEXIOIdentificationInformation"/> class.
        /// </summary>
        /// <param name="parent">Parent object</param>
        /// <param name="disconnected">Disconnect state</param>
        /// <param name="automated">Automation state</param>
        public SCALEXIOIdentificationInformation(ExtensionNGBase parent, IsDisconnectedDelegate disconnected, IsAutomatedDelegate automated)
        {
            // No argument is checked here. Parent is only dereferenced after IsDisconnected
            // returns false, so a null parent fails only on a read while connected.
            m_STAInvoker = new STAInvoker();
            this.IsDisconnected = disconnected;
            this.IsAutomated = automated;
            this.Parent = parent;
        }

        /// <summary>
        /// Gets the board type of the device.
        /// </summary>
        /// <value>The board type.</value>
        string IPmSCALEXIOIdentificationInformation.BoardType
        {
            get
            {
                // When InvokeRequired is true, the read is not done on this thread. The same
                // explicit getter is wrapped and handed to Call, and the public property is
                // reached only through the else branch.
                if (m_STAInvoker.InvokeRequired)
                {
                    // The lambda casts this to the interface so the call re-enters this explicit
                    // getter rather than the public BoardType property, keeping the STA check and
                    // the automation flag in the path.
                    STAInvoker.STACallWrapper<string> _staCallWrapper =
                        new STAInvoker.STACallWrapper<string>(() => ((IPmSCALEXIOIdentificationInformation)
                                                                       (this)).BoardType);
                    return m_STAInvoker.Call<string>(_staCallWrapper);
                }
                else
                {
                    // The AutomationFlag lives only for the duration of the inner read. The using
                    // block disposes it when the value is returned or when BoardType throws, for
                    // example the disconnected COMException.
                    using (new AutomationFlag(true))
                    {
                        return BoardType;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the identifier of the device.
        /// </summary>
        /// <value>The identifier.</value>
        int IPmSCALEXIOIdentificationInformation.Identifier
        {
            get
            {
                // Same pattern as BoardType, typed as int. Call<int> returns whatever the
                // marshalled getter produces, and exceptions from the public Identifier property
                // reach the caller through whichever branch ran.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> _staCallWrapper =
                        new STAInvoker.STACallWrapper<int>(() => ((IPmSCALEXIOIdentificationInformation)
                                                                       (this)).Identifier);
                    return m_STAInvoker.Call<int>(_staCallWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return Identifier;
                    }
                }
            }
        }


        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        string IPmSCALEXIOIdentificationInformation.BoardName
        {
            get
            {
                // Marshalled exactly like the other explicit getters; only the property read
                // inside the lambda and in the else branch differs.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> _staCallWrapper =
                        new STAInvoker.STACallWrapper<string>(() => ((IPmSCALEXIOIdentificationInformation)
                                                                       (this)).BoardName);
                    return m_STAInvoker.Call<string>(_staCallWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return BoardName;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the ip address of the device.
        /// </summary>
        /// <value>The ip address.</value>
        string IPmSCALEXIOIdentificationInformation.IPAddress
        {
            get
            {
                // Forwards to the public IPAddress property, so the disconnected check applies
                // equally to automation callers.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> _staCallWrapper =
                        new STAInvoker.STACallWrapper<string>(() => ((IPmSCALEXIOIdentificationInformation)
                                                                       (this)).IPAddress);
                    return m_STAInvoker.Call<string>(_staCallWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return IPAddress;
                    }
                }
            }
        }
        /// <summary>
        /// Gets the mac address of the device.
        /// </summary>
        /// <value>The mac address.</value>
        string IPmSCALEXIOIdentificationInformation.MACAddress
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> _staCallWrapper =
                        new STAInvoker.STACallWrapper<string>(() => ((IPmSCALEXIOIdentificationInformation)
                                                                       (this)).MACAddress);
                    return m_STAInvoker.Call<string>(_staCallWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        return MACAddress;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        [System.ComponentModel.Browsable(false)]
        public string BoardName
        {
            get
            {
                // Reading while disconnected is refused with a COMException carrying a shared
                // resource text, rather than returning a stale or default value.
                if (this.IsDisconnected())
                {
                    throw new System.Runtime.InteropServices.COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                // The facade is cast to IPmSCALEXIOPlatform on every read. If the parent holds a
                // facade of another type, the cast throws InvalidCastException, and a null facade
                // gives a NullReferenceException.
                return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Identification.BoardName;
            }
        }

        /// <summary>
        /// Gets the board type of the device.
        /// </summary>
        /// <value>The board type.</value>
        [System.ComponentModel.Browsable(false)]
        public string BoardType
        {
            get
            {
                if (this.IsDisconnected())
                {
                    // Same guard as BoardName. It runs before the facade is touched, so a
                    // disconnected instance never dereferences Parent.
                    throw new System.Runtime.InteropServices.COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Identification.BoardType;
            }
        }

        /// <summary>
        /// Gets the ip address of the device.
        /// </summary>
        /// <value>The ip address.</value>
        [System.ComponentModel.Browsable(false)]
        public string IPAddress
        {
            get
            {
                if (this.IsDisconnected())
                {
                    throw new System.Runtime.InteropServices.COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                // Returns the facade's string as is, with no formatting or validation of the
                // address text here.
                return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Identification.IPAddress;
            }
        }

        /// <summary>
        /// Gets the identifier of the device.
        /// </summary>
        /// <value>The identifier.</value>
        [System.ComponentModel.Browsable(false)]
        public int Identifier
        {
            get
            {
                if (this.IsDisconnected())
                {
                    throw new System.Runtime.InteropServices.COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                // The identifier is an int, so a disconnected read cannot fall back to a default
                // of 0. It throws like the string properties.
                return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Identification.Identifier;
            }
        }

        /// <summary>
        /// Gets the mac address of the device.
        /// </summary>
        /// <value>The mac address.</value>
        [System.ComponentModel.Browsable(false)]
        public string MACAddress
        {
            get
            {
                if (this.IsDisconnected())
                {
                    throw new System.Runtime.InteropServices.COMException(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED);
                }
                // Last of the five public getters. All follow the same check-then-read order, so
                // adding a property means copying both the guard and the explicit marshalling
                // getter above.
                return ((IPmSCALEXIOPlatform)Parent.AssignedAutomationFacade).Identification.MACAddress;
            }
        }

    }
}
