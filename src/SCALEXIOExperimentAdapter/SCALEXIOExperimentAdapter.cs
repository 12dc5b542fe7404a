/*
 * Adapts a real-time hardware platform to the experiment framework. It decides which variable
 * descriptions belong to it and connects or disconnects the member devices when a platform is
 * assigned or removed. It also maps the parts of the loaded real-time application onto member
 * devices before measuring, and loads applications while setting the flags that allow measurement
 * and online calibration. Each automation interface member marshals to an STA thread through
 * m_STAInvoker when needed, then opens an AutomationFlag scope and forwards to the matching public
 * member. Create subscribes to the feature manager's transaction events and Dispose unsubscribes.
 * The bCheckIfDownloadAllowed field, shared by HandleApplication and that handler, keeps PowerOn
 * transactions from being judged while a load runs.
 */
namespace torneTec.SCALEXIOExperimentAdapter
{
    using torneTec.Common;
    using torneTec.Common.Automation;
    using torneTec.Common.BasicVarDesc;
    using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
    using torneTec.Common.LicenseSet;
    using torneTec.Common.MessageHandler;
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
    using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
    using torneTec.PlatformAdapterObjects;
    using torneTec.PlatformAdapterObjects.ProgressHelper;
    using torneTec.PlatformManagement.Automation;
    using torneTec.PlatformManagement.PlatformObjects;
    using torneTec.PlatformManagement.PlatformObjects.DownloadManager;
    using torneTec.SCALEXIOExperimentAdapter.Messages;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using torneTec.Visualization.PropertyGrid;
    using torneTec.Common.MessageHandler.DotNetAdapter;

    /// <summary>
    /// classname: SCALEXIOExperimentAdapter
    /// The SCALEXIO experiment adapter manages the communication with the hardware platform SCALEXIO. It is especially responsible for connecting, initializing and
    /// parameterizing the hardware platform and its subsystems, starting measurements, reading out measurement data, stopping and disconnecting.
    /// </summary>
    [WizardPages(SupportedPages.ReferencePage)]
    [ClassInterface(ClassInterfaceType.AutoDispatch), ComVisible(true), ComDefaultInterface(typeof(IPmSCALEXIOPlatform))]
    public class SCALEXIOExperimentAdapter : ExtensionNGBase, IPmSCALEXIOPlatform, INotifyObjectChanged
    {       
        

        // Messagehandler

        /// <summary>
        /// message handler object for torneTec platform management
        /// </summary>
        private IComfortMessageHandler m_MsgHandler;

        /// <summary>
        /// The settings and information objects are created once in the constructor, each with this
        /// adapter and two lambdas. No shown code replaces them, so the public getters return the
        /// same instance every time, whether or not a platform is assigned.
        /// </summary>
        private SCALEXIOPlatformConnectionSettings connectionSettings;
        private SCALEXIOIdentificationInformation identificationInformation;
        private SCALEXIOHardwareInformation hardwareInformation;
        private SCALEXIOSoftwareInformation softwareInformation;

        #region Sub-Class

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the SCALEXIOExperimentAdapter class.
        /// </summary>
        public SCALEXIOExperimentAdapter()
        {
            // The facade receives this adapter. substituteType and assignmentFacadeType tell the
            // base class which types to use for member substitutes and for the assignment facade.
            // The Assignment property below only yields a value when base.Assignment can be cast
            // to IPmSCALEXIOAssignment.
            this.experimentFacade = new SCALEXIOExperimentFacade(this);
            base.substituteType = typeof(SCALEXIOPlatformSubstitute);
            base.assignmentFacadeType = typeof(SCALEXIOAssignmentFacade);
            // Only interval rasters are declared as supported, with no other raster capability
            // combined in.
            rasterCapabilities = torneTec.Common.MeasurementConfiguration.RasterCapabilities.Interval;

            //Instance creation for showing subcategories
            this.generalSettings = new SCALEXIOGeneralSettings(() => AssignedPlatform == null, () => AutomationFlag.IsAutomated, this);
            // The lambdas are evaluated each time they are invoked, not here. The first reports
            // whether no platform is currently assigned, and the second whether an automation call
            // is in progress, so these objects follow later assignment changes and AutomationFlag
            // scopes. generalSettings, created just above, takes this adapter as its last
            // argument, while these four take it first.
            this.connectionSettings = new SCALEXIOPlatformConnectionSettings(this, () => AssignedPlatform == null, () => AutomationFlag.IsAutomated);
            this.identificationInformation = new SCALEXIOIdentificationInformation(this, () => AssignedPlatform == null, () => AutomationFlag.IsAutomated);
            this.hardwareInformation = new SCALEXIOHardwareInformation(this, () => AssignedPlatform == null, () => AutomationFlag.IsAutomated);
            this.softwareInformation = new SCALEXIOSoftwareInformation(this, () => AssignedPlatform == null, () => AutomationFlag.IsAutomated);

            //to avoid measurements with parallel DAQ-Services, they have to be measured sequentially via MES
            this.measurementServiceType = torneTec.DAQServices.ServiceType.ServiceViaMES;

            //Initialize messagehandler
            m_MsgHandler = new MessageHandlerBase();
            ((IMessageHandler)m_MsgHandler).InitializeMessageHandler(PlatformManagementConstants.s_PlatformManagement, s_subModuleID, s_ModuleName);
        }



        #endregion

        #region Methods
        /// <summary>
        /// Gets the information variable descriptions.
        /// </summary>
        /// <param name="oVarDesc">The o var desc.</param>
        /// <returns>
        /// Returns if is a variable description that should be assigned to the experiment adapter.
        /// </returns>
        public override bool CheckVarDescType(object oVarDesc)
        {
            // Accepts any object. The as-cast yields null for other types, and a null description,
            // null DeviceInfos or an empty DeviceInfos list all return false. Only the first
            // device info is examined: its TypeName is compared with two fixed names using
            // current-culture, case-insensitive equality. For example, a first TypeName of
            // "ds2510" returns true, while a match in the second entry alone returns false.
            IVDVariableDescription vd = (oVarDesc as IVDVariableDescription);
            if ((vd != null) && (vd.DeviceInfos != null) && (vd.DeviceInfos.Count > 0))
            {
                return (vd.DeviceInfos.Item(0).TypeName.Equals("DSRTPC", StringComparison.CurrentCultureIgnoreCase) || vd.DeviceInfos.Item(0).TypeName.Equals("DS2510", StringComparison.CurrentCultureIgnoreCase));
            }
            return false;
        }

        /// <summary>
        /// Checks the type of the var desc.
        /// </summary>
        /// <param name="variableDescription">The variable description.</param>
        /// <returns>
        /// Returns if the variable description is valid for the experiment adapter.
        /// </returns>
        protected override bool CheckVarDescTypeMP(VariableDescription variableDescription)
        {
            // Routes the base class's typed check through CheckVarDescType, so both entry points
            // accept exactly the same descriptions.
            return this.CheckVarDescType(variableDescription);
        }

        /// <summary>
        /// Managements the device connection.
        /// </summary>
        protected override void ManageCOMDeviceConnection()
        {
            // A non-null AssignedPlatform selects the connect path and null selects the disconnect
            // path. On the connect path, nothing happens at all when the platform does not
            // implement IPlatformRegister or its registered IP address is null or empty: no device
            // is detected, connected or disconnected.
            if (this.AssignedPlatform != null)
            {
                IPlatformRegister register = this.AssignedPlatform as IPlatformRegister;
                if (register != null)
                {
                    //get the IPAddress and pass it to the pcd device.
                    //if ip address is empty do not try to connect since this will raise exceptions
                    string ipaddress = register.RegisterInfo.IPAddress;
                    if (!string.IsNullOrEmpty(ipaddress))
                    {
                        // Each member device first receives the IP address under the property name
                        // RegisterIPAddress. DetectDevice then fills four ref objects, and only
                        // the first is inspected. When it is true, the device is connected and the
                        // connect result replaces the detect result. HandleStack therefore
                        // receives the last code produced: the detect code when no connect
                        // happened, otherwise the connect code, which hides the detect result.
                        foreach (PlatformBaseSubstitute subs in this.memberCollection)
                        {
                            (subs.ComDevice as IDeviceProperties).SetProperty("RegisterIPAddress", ipaddress);
                            Object ignoreFalseConn = null, ignoreFalseDetect = null, ignoreFalseConf = null, ignoreNoDAQCard = null;
                            int nError = subs.ComDevice.DetectDevice(ref ignoreFalseConn, ref ignoreFalseDetect, ref ignoreFalseConf, ref ignoreNoDAQCard);
                            if (((bool)ignoreFalseConn))
                            {
                                nError = subs.ComDevice.ConnectDevice();
                            }
                            this.HandleStack(nError);
                        }
                        // The single-system substitute gets the same set-IP, detect and
                        // conditional-connect sequence as the members, independently of whether
                        // memberCollection has any entries.
                        if (substituteSingle != null)
                        {
                            (this.substituteSingle.ComDevice as IDeviceProperties).SetProperty("RegisterIPAddress", ipaddress);
                            Object ignoreFalseConn = null, ignoreFalseDetect = null, ignoreFalseConf = null, ignoreNoDAQCard = null;
                            int nError = substituteSingle.ComDevice.DetectDevice(ref ignoreFalseConn, ref ignoreFalseDetect, ref ignoreFalseConf, ref ignoreNoDAQCard);
                            if (((bool)ignoreFalseConn))
                            {
                                nError = substituteSingle.ComDevice.ConnectDevice();
                            }
                            HandleStack(nError);
                        }
                    }
                }
            }
            else
            {
                // Disconnect path: each device's RegisterIPAddress is set to an empty string
                // before DisconnectDevice, and every return code goes to HandleStack. This branch
                // checks memberCollection for null before iterating, then handles substituteSingle
                // separately.
                if (this.memberCollection != null)
                {
                    foreach (PlatformBaseSubstitute subs in this.memberCollection)
                    {
                        (subs.ComDevice as IDeviceProperties).SetProperty("RegisterIPAddress", "");
                        int nError = subs.ComDevice.DisconnectDevice();
                        this.HandleStack(nError);
                    }
                }
                if (substituteSingle != null)
                {
                    (this.substituteSingle.ComDevice as IDeviceProperties).SetProperty("RegisterIPAddress", "");
                    int nError = substituteSingle.ComDevice.DisconnectDevice();
                    HandleStack(nError);
                }
            }
        }

        /// <summary>
        /// Gets the type of the provided platform.
        /// </summary>
        [Browsable(false)]
        public override PlatformType ProvidedPlatformType
        {
            // A fixed platform type that does not depend on configuration or assignment.
            get { return PlatformType.ComAdapter2PlatformA; }
        }


        /// <summary>
        /// Refreshes the nodes in the navigation tree.
        /// </summary>
        /// <returns>
        /// Returns if was successful.
        /// </returns>
        public override bool RefreshPlatformTree()
        {
            // Always reports false; this override performs no tree refresh.
            return false;
        }

        /// <summary>
        /// Determines whether [has information] [the specified information].
        /// </summary>
        /// <param name="information">The information.</param>
        /// <returns>
        /// Returns if has information.
        /// </returns>
        public override bool HasInformation(ExtensionInformation information)
        {
            // Claims the Description entry itself and defers every other information kind to the
            // base class. This matches the split in GetInformation, so HasInformation and
            // GetInformation stay consistent for Description.
            bool ret = false;
            switch (information)
            {
                case ExtensionInformation.Description:
                    ret = true;
                    break;

                default:
                    ret = base.HasInformation(information);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Gets the information.
        /// </summary>
        /// <param name="information">The desired information</param>
        /// <returns>
        /// Returns the information.
        /// </returns>
        public override object GetInformation(ExtensionInformation information)
        {
            object ret;
            switch (information)
            {
                case ExtensionInformation.Description:
                    // Description returns a fixed literal rather than a localized resource. Every
                    // other kind is delegated to the base implementation.
                    ret = "SCALEXIO Processing Unit";
                    break;

                default:
                    ret = base.GetInformation(information);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Removes the handler attached in Create before base disposal. A new EventHandler
            // wrapping the same method on the same instance compares equal to the subscribed one,
            // so -= finds and removes it. If FeatureManager is not ITransactionStateEvents, Create
            // subscribed nothing and nothing is removed here.
            ITransactionStateEvents tse = base.FeatureManager as ITransactionStateEvents;
            if (tse != null)
            {
                tse.TransactionStateChanging -= new EventHandler<TransactionStateEventArgs>(poTransaction_TransactionStateChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Prepares the member devices.
        /// </summary>
        protected override void PrepareMemberDevices()
        {
            // Member devices are prepared only when the assigned platform supports real-time
            // applications and currently lists at least one. Otherwise measurement and online
            // calibration are disabled and base.PrepareMemberDevices is not called at all.
            bool hasAppPartsCreator = false;

            // for first measurement we cannot be sure that RTApplication is loaded
            IRTApplicationSupportingPlatform appSupported = this.AssignedPlatform as IRTApplicationSupportingPlatform;
            if ((appSupported != null) && (appSupported.RTApplications.Count >= 1))
            {
                hasAppPartsCreator = true;
            }

            if (hasAppPartsCreator)
            {
                // Only applications whose name equals the file name of applicationPath, without
                // directory or extension and ignoring case, are mapped. For example, an
                // applicationPath ending in "Model.app" matches an application named "model". When
                // no application matches, no ApplicationID is written, but the base preparation
                // still runs afterwards.
                foreach (IRealTimeApplication application in appSupported.RTApplications)
                {
                    if (application.Name.Equals(Path.GetFileNameWithoutExtension(this.applicationPath), StringComparison.InvariantCultureIgnoreCase))
                    {
                        IControllableRealTimeApplication2 controllableApp = application as IControllableRealTimeApplication2;
                        foreach (IRealTimeApplicationPart part in controllableApp.ApplicationParts)
                        {
                            // The part name is stripped of its extension. Only the multi-member
                            // branch uses it, after appending ".trc", to find the member whose
                            // variable description carries that name.
                            var subName = Path.GetFileNameWithoutExtension(part.Name);
                            if (base.IsSingleSystem)
                            {
                                // In single-system mode every part writes its ID to the same
                                // substitute. With several parts, the ID of the part enumerated
                                // last is the one that remains.
                                var substitute = this.substituteSingle;
                                if (substitute != null)
                                {
                                    var deviceprop = substitute.ComDevice as IDeviceProperties2;
                                    // IsProperty returns nonzero when ApplicationID already exists
                                    // on the device. In that case the property is overwritten,
                                    // otherwise it is created, so repeated preparations update the
                                    // value instead of adding it again. The part ID is stored as
                                    // uint.
                                    if (deviceprop.IsProperty("ApplicationID") != 0)
                                    {
                                        deviceprop.SetProperty("ApplicationID", (uint)part.ID);
                                    }
                                    else
                                    {
                                        deviceprop.AddProperty("ApplicationID", (uint)part.ID);
                                    }

                                    //for multi-system setup it is needed that the name of the model is sent with the application id 
                                    //to get the device id from its deviceattribute folder
                                    if (base.IsMultiSystem)
                                    {
                                        // The direct cast throws InvalidCastException if the
                                        // assigned platform does not implement IPlatformRegister.
                                        // daqSystem.InitializeMember receives the substitute
                                        // identifier, the registered IP address and the part ID
                                        // converted to int.
                                        var propFacade = ((IPlatformRegister)base.AssignedPlatform).RegisterInfo;
                                        string platformip = propFacade.IPAddress;
                                        daqSystem.InitializeMember(substitute.Identifier, platformip, (int)part.ID);
                                    }
                                }
                            }
                            else
                            {
                                // Example: a part named "Core1.x" yields "Core1.trc". The first
                                // member whose variable description Information.Name equals that
                                // string, compared case-sensitively, receives the part ID. Members
                                // without a variable description are skipped, and a part with no
                                // matching member is ignored.
                                subName += ".trc";
                                //needed if a single processor is configured, but multisystem adapter is used in seperate setup
                                var substitutes = this.memberCollection.Cast<PlatformBaseSubstitute>().Where(x => x.VariableDescription != null && ((IVDVariableDescription)x.VariableDescription).Information.Name == subName);
                                PlatformBaseSubstitute substitute = substitutes.FirstOrDefault();
                                if (substitute != null)
                                {
                                    var deviceprop = substitute.ComDevice as IDeviceProperties2;
                                    if (deviceprop.IsProperty("ApplicationID") != 0)
                                    {
                                        deviceprop.SetProperty("ApplicationID", (uint)part.ID);
                                    }
                                    else
                                    {
                                        deviceprop.AddProperty("ApplicationID", (uint)part.ID);
                                    }
                                    //for multi-system setup it is needed that the name of the model
                                    //is sent with the application id to get the
                                    //device id from its deviceattribute folder
                                    if (base.IsMultiSystem)
                                    {
                                        // Same multi-system registration as in the single-system
                                        // branch, here using the identifier of the matched member
                                        // substitute.
                                        var propFacade = ((IPlatformRegister)base.AssignedPlatform).RegisterInfo;
                                        string platformip = propFacade.IPAddress;
                                        daqSystem.InitializeMember(substitute.Identifier, platformip, (int)part.ID);
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs after the ApplicationID properties of all matching parts have been written.
                base.PrepareMemberDevices();
            }
            else
            {
                // With no loaded application nothing can be mapped, so both operations stay
                // blocked until a later HandleApplication sets the flags again.
                this.IsMeasuringAllowed = false;
                this.IsStartOnlineCalibrationAllowed = false;
            }
        }

        #endregion

        #region Add-On Elements

        /// <summary>
        /// Lock the ActiveVariableDescriptionInternal
        /// </summary>
        /// <value></value>
        [System.ComponentModel.Browsable(true)]
        public override String ActiveVariableDescriptionInternal
        {
            get
            {
                // Returns the base value unchanged; the override only changes the Browsable
                // attribute seen by the property grid.
                return base.ActiveVariableDescriptionInternal;
            }
        }

        #region PropertyGrid-Methods

        //Information: Members that start with "Internal" are all manager objects requested in the property grid.
        //If one of these members are not available, it should return (return null) such thing and should not crash the whole project!

        /// <summary>
        /// Gets the assignment.
        /// </summary>
        /// <value>
        /// The assignment.
        /// </value>
        [Browsable(false)]
        public IPmSCALEXIOAssignment Assignment
        {
            get
            {
                // The as-cast returns null both when no assignment exists and when the base
                // assignment does not implement IPmSCALEXIOAssignment. AssignmentInternal and the
                // automation member depend on this null instead of an exception.
                return (base.Assignment as IPmSCALEXIOAssignment);
            }
        }

        /// <summary>
        /// Gets the connection settings.
        /// </summary>
        /// <value>
        /// The connection settings.
        /// </value>
        [Browsable(false)]
        public IPmSCALEXIOPlatformConnectionSettings ConnectionSettings
        {
            // Returns the instance created in the constructor, even while no platform is assigned.
            get { return connectionSettings; }
        }

        /// <summary>
        /// Gets the general settings.
        /// </summary>
        /// <value>
        /// The general settings.
        /// </value>
        [Browsable(false)]
        public IPmSCALEXIOGeneralSettings GeneralSettings
        {
            // generalSettings is not declared in this class. The as-cast yields null if the object
            // does not implement IPmSCALEXIOGeneralSettings.
            get { return this.generalSettings as IPmSCALEXIOGeneralSettings; }
        }

        /// <summary>
        /// Gets the hardware.
        /// </summary>
        /// <value>
        /// The hardware.
        /// </value>
        [Browsable(false)]
        public IPmSCALEXIOHardwareInformation BoardHardware
        {
            get { return hardwareInformation; }
        }

        /// <summary>
        /// Gets the identification.
        /// </summary>
        /// <value>
        /// The identification.
        /// </value>
        [Browsable(false)]
        public IPmSCALEXIOIdentificationInformation Identification
        {
            get { return identificationInformation; }
        }

        /// <summary>
        /// Gets the software.
        /// </summary>
        /// <value>
        /// The software.
        /// </value>
        [Browsable(false)]
        public IPmSCALEXIOSoftwareInformation Software
        {
            get { return softwareInformation; }
        }



        /// <summary>
        /// Loads the realtime application only (could be loaded with additional controlling option in case of ControllableRealtimeApplicationPlatform)
        /// </summary>
        /// <param name="ApplicationFullPath">Application full path</param>
        /// <param name="StopCurrentlyRunningApplication">Stop currently running RT application</param>
        /// <param name="StartAfterLoading">Start RT application after loading</param>
        /// <param name="ReducedCompatibilityBehavior">Perform reduced compatibility check</param>
        public void LoadRealtimeApplicationControlled(string ApplicationFullPath, bool StopCurrentlyRunningApplication, bool StartAfterLoading, ReducedCompatibilityBehavior ReducedCompatibilityBehavior)
        {
            // Requires both an assigned platform and an automation facade, and otherwise throws
            // with a resource message about disconnected access. The call is forwarded to the
            // assigned automation facade cast to IPmSCALEXIOPlatform, so that facade performs the
            // load rather than this adapter. The direct cast throws InvalidCastException if the
            // facade lacks that interface.
            if ((this.AssignedPlatform == null) || (this.AssignedAutomationFacade == null))
            {
                throw new NullReferenceException(PlatformObjects.Common.Resources.CommonResources.IDS_ACCESS_NOTPOSSIBLE_IF_DISCONNECTED);
            }
            ((IPmSCALEXIOPlatform)this.AssignedAutomationFacade).LoadRealtimeApplicationControlled(ApplicationFullPath, StopCurrentlyRunningApplication, StartAfterLoading, ReducedCompatibilityBehavior);
        }

        /// <summary>
        /// Gets the realtime application. The interface doesnt holds the complete Set and GetString methods. Use the COM interfaces on AssignedControllableRealtimeApplication object
        /// </summary>
        /// <value>
        /// The realtime application.
        /// </value>
        /// <exception cref="NullReferenceException"></exception>
        [Browsable(false)]
        public IPmControllableRealTimeApplication RealTimeApplication
        {
            get
            {
                // Same guard as LoadRealtimeApplicationControlled. Each read asks the automation
                // facade again instead of storing the result in this adapter.
                if ((this.AssignedPlatform == null) || (this.AssignedAutomationFacade == null))
                {
                    throw new NullReferenceException(PlatformObjects.Common.Resources.CommonResources.IDS_ACCESS_NOTPOSSIBLE_IF_DISCONNECTED);
                }
                return ((IPmSCALEXIOPlatform)this.AssignedAutomationFacade).RealTimeApplication;
            }
        }

        #region Internal




        /// <summary>
        /// Gets the hardware.
        /// </summary>
        /// <value>
        /// The hardware.
        /// </value>
        [Browsable(false)]
        public IPmSCALEXIOHardwareInformation BoardHardwareInternal
        {
            get
            {
                // For the property grid: any exception from BoardHardware becomes null.
                // BoardHardware only returns a field, so this normally yields the constructor's
                // instance.
                try
                {
                    return this.BoardHardware;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the identification.
        /// </summary>
        /// <value>
        /// The identification.
        /// </value>
        [Browsable(false)]
        public IPmSCALEXIOIdentificationInformation IdentificationInternal
        {
            get
            {
                try
                {
                    // Same null-on-exception wrapper around the identification object.
                    return this.Identification;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the software.
        /// </summary>
        /// <value>
        /// The software.
        /// </value>
        [Browsable(false)]

        public IPmSCALEXIOSoftwareInformation SoftwareInternal
        {
            get
            {
                try
                {
                    // Same null-on-exception wrapper around the software information object.
                    return this.Software;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the general settings.
        /// </summary>
        /// <value>
        /// The general settings.
        /// </value>
        [LocalizableCategory("IDS_CATEGORY_GENERAL_SETTINGS", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase", 10000)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_GENERAL_SETTINGS", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
        [LocalizableDescription("IDS_DESCRIPTION_GENERAL_SETTINGS", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
        [HelpID(50348032)]
        public IPmSCALEXIOGeneralSettings GeneralSettingsInternal
        {
            get
            {
                try
                {
                    // Null-on-exception wrapper; it also yields null when generalSettings does not
                    // implement the settings interface.
                    return this.GeneralSettings;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the assignment.
        /// </summary>
        /// <value>
        /// The assignment.
        /// </value>
        [Browsable(true)]
        [LocalizableCategory("IDS_CATEGORY_ASSIGNMENT", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase", 80000)]
        public IPmSCALEXIOAssignment AssignmentInternal
        {
            get
            {
                // The throw inside the try is caught at once, so a null Assignment simply yields
                // null. A non-null Assignment is read a second time after the try and returned,
                // which performs the as-cast again.
                try
                {
                    if (this.Assignment == null)
                    {
                        throw new NullReferenceException(PlatformObjects.Common.Resources.CommonResources.IDS_ACCESS_NOTPOSSIBLE_IF_DISCONNECTED);
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                return this.Assignment;
            }
        }


        /// <summary>
        /// Gets the type of the platform.
        /// </summary>
        [SortOrder(8000)]
        [Browsable(true)]
        [HelpID(50344028)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_PLATFORM_TYPE", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase")]
        [LocalizableDescription("IDS_DESCRIPTION_PLATFORM_TYPE", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase")]
        [LocalizableCategory("IDS_CATEGORY_COMMON", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase", 90000)]
        public string TypeInternal
        {
            get
            {
                // A resource string that is the same regardless of which hardware is assigned.
                return torneTec.SCALEXIOExperimentAdapter.Properties.Resource.PlatformTypeSCALEXIO;
            }
        }

        /// <summary>
        /// Gets the platforms.
        /// </summary>
        /// <value>
        /// The platforms.
        /// </value>
        [Browsable(false)]
        public IPmPlatforms Platforms
        {
            // Builds a new wrapper over memberCollection on every read, so two reads return
            // distinct objects over the same collection.
            get { return new SubstituteCollectionAutomationFacade(this.memberCollection); }
        }
        /// <summary>
        /// Gets the assigned platform(s).
        /// </summary>
        /// <value>
        /// The assigned platform(s).
        /// </value>
        [Browsable(true)]
        [LocalizableDescription("IDS_DESCRIPTION_ASSIGNMENT_ASSIGNED_PLATFORM", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
        [LocalizableCategory("IDS_CATEGORY_ASSIGNED_PLATFORM", "torneTec.PlatformObjects.Common.Resources.CommonResources", "torneTec.PlatformBase", 10000)]
        [LocalizableDisplayName("IDS_DISPLAY_NAME_ASSIGNMENT_ASSIGNED_PLATFORM", "torneTec.PlatformObjects.RDV.Resources.RDVResources", "torneTec.PlatformBase")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [HelpID(50491399)]
        public object AssignedPlatformInternal
        {
            get
            {
                try
                {
                    // Exposes AssignedPlatforms to the grid as an expandable object, turning any
                    // exception into null.
                    return this.AssignedPlatforms;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Identifiers passed to InitializeMessageHandler in the constructor. Static field
        /// initializers run before the first instance is constructed, so both values are in place
        /// when the constructor uses them.
        /// </summary>
        private static Int32 s_subModuleID = 1837;
        private static string s_ModuleName = "SCALEXIOExperimentAdapter";


        /// <summary>
        /// Gets the assigned platforms.
        /// </summary>
        /// <value>
        /// The assigned platforms.
        /// </value>
        [Browsable(false)]
        public override IPlatformFacade AssignedPlatforms
        {
            get
            {
                try
                {
                    // Returns the software property facade of the first hardware node whose
                    // HardwareType is exactly "ProcessorBoard". The result is null when the
                    // assigned platform is not an IHardwareTree (including when none is assigned),
                    // when no such node exists, when the facade is not an IPlatformFacade, or when
                    // any step throws.
                    IPlatformFacade assignedPlatform = null;
                    if (this.AssignedPlatform is IHardwareTree hwTree)
                    {
                        var hwNodes = hwTree.FindNodes(hwNode => hwNode.HardwareType == "ProcessorBoard");
                        var hardwareNode = hwNodes.FirstOrDefault();
                        if (hardwareNode != null)
                        {
                            assignedPlatform = hardwareNode.GetPropertyFacade(PropertyFacadeType.Software) as IPlatformFacade;
                        }
                    }
                    return assignedPlatform;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        #endregion

        #endregion
        #endregion
        #endregion
        #region Events


        /// <summary>
        /// The object changed event handler
        /// </summary>
        private ObjectChangedEventHandler m_ObjectChanged;

        /// <summary>
        /// Occurs when [object changed].
        /// </summary>
        public event ObjectChangedEventHandler ObjectChanged
        {
            add
            {
                ObjectChangedEventHandler handler2;
                // Lock-free subscription. The loop reads the current delegate, builds the combined
                // one, and publishes it with CompareExchange only if the field still holds what
                // was read. If another thread changed the field in between, the returned value
                // differs from the snapshot and the loop retries with that newer value, so a
                // concurrent subscriber is never lost.
                ObjectChangedEventHandler objectChanged = this.m_ObjectChanged;
                do
                {
                    handler2 = objectChanged;
                    ObjectChangedEventHandler handler3 = (ObjectChangedEventHandler)Delegate.Combine(handler2, value);
                    objectChanged = Interlocked.CompareExchange<ObjectChangedEventHandler>(ref this.m_ObjectChanged, handler3, handler2);
                }
                while (objectChanged != handler2);
            }
            remove
            {
                ObjectChangedEventHandler handler2;
                // Same retry loop using Delegate.Remove. Removing a handler that was never added
                // leaves the delegate unchanged, so CompareExchange succeeds and the loop ends
                // after one pass.
                ObjectChangedEventHandler objectChanged = this.m_ObjectChanged;
                do
                {
                    handler2 = objectChanged;
                    ObjectChangedEventHandler handler3 = (ObjectChangedEventHandler)Delegate.Remove(handler2, value);
                    objectChanged = Interlocked.CompareExchange<ObjectChangedEventHandler>(ref this.m_ObjectChanged, handler3, handler2);
                }
                while (objectChanged != handler2);
            }
        }

        #endregion









        #region IPmSCALEXIOPlatform Member

        /// <summary>
        /// Every explicit member below follows one pattern. When m_STAInvoker reports that an
        /// invoke is required, a delegate is bound by name to this explicit implementation and run
        /// through m_STAInvoker.Call. Otherwise the body runs on the current thread inside an
        /// AutomationFlag(true) scope, which the settings lambdas read as IsAutomated. The name
        /// string must equal the interface's full name plus the accessor name, so renaming or
        /// moving the interface makes CreateDelegate throw ArgumentException.
        /// </summary>
        IPmSCALEXIOPlatformConnectionSettings IPmSCALEXIOPlatform.ConnectionSettings
        {
            get
            {
                STAInvoker.STACallWrapper<IPmSCALEXIOPlatformConnectionSettings> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<IPmSCALEXIOPlatformConnectionSettings>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmSCALEXIOPlatformConnectionSettings>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_ConnectionSettings");
                    return this.m_STAInvoker.Call<IPmSCALEXIOPlatformConnectionSettings>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    // Inside the class, the unqualified name binds to the public property, not to
                    // this explicit one, so there is no recursion. The flag's scope ends when the
                    // using block exits, including on exceptions.
                    return ConnectionSettings;
                }
            }
        }

        /// <summary>
        /// Same marshalling pattern; returns the identification object created in the constructor.
        /// </summary>
        IPmSCALEXIOIdentificationInformation IPmSCALEXIOPlatform.Identification
        {
            get
            {
                STAInvoker.STACallWrapper<IPmSCALEXIOIdentificationInformation> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<IPmSCALEXIOIdentificationInformation>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmSCALEXIOIdentificationInformation>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_Identification");
                    return this.m_STAInvoker.Call<IPmSCALEXIOIdentificationInformation>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return Identification;
                }
            }
        }

        /// <summary>
        /// Same pattern for the software information object.
        /// </summary>
        IPmSCALEXIOSoftwareInformation IPmSCALEXIOPlatform.Software
        {
            get
            {
                STAInvoker.STACallWrapper<IPmSCALEXIOSoftwareInformation> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<IPmSCALEXIOSoftwareInformation>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmSCALEXIOSoftwareInformation>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_Software");
                    return this.m_STAInvoker.Call<IPmSCALEXIOSoftwareInformation>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return Software;
                }
            }
        }

        /// <summary>
        /// Same pattern for the hardware information object.
        /// </summary>
        IPmSCALEXIOHardwareInformation IPmSCALEXIOPlatform.BoardHardware
        {
            get
            {
                STAInvoker.STACallWrapper<IPmSCALEXIOHardwareInformation> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<IPmSCALEXIOHardwareInformation>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmSCALEXIOHardwareInformation>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_BoardHardware");
                    return this.m_STAInvoker.Call<IPmSCALEXIOHardwareInformation>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return BoardHardware;
                }
            }
        }

        /// <summary>
        /// Returns the as-cast general settings, which can be null.
        /// </summary>
        IPmSCALEXIOGeneralSettings IPmSCALEXIOPlatform.GeneralSettings
        {
            get
            {
                STAInvoker.STACallWrapper<IPmSCALEXIOGeneralSettings> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<IPmSCALEXIOGeneralSettings>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmSCALEXIOGeneralSettings>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_GeneralSettings");
                    return this.m_STAInvoker.Call<IPmSCALEXIOGeneralSettings>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return GeneralSettings;
                }
            }
        }

        /// <summary>
        /// Returns the as-cast assignment, which is null when none exists or when it is of another
        /// type.
        /// </summary>
        IPmSCALEXIOAssignment IPmSCALEXIOPlatform.Assignment
        {
            get
            {
                STAInvoker.STACallWrapper<IPmSCALEXIOAssignment> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<IPmSCALEXIOAssignment>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmSCALEXIOAssignment>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_Assignment");
                    return this.m_STAInvoker.Call<IPmSCALEXIOAssignment>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return Assignment;
                }
            }
        }

        /// <summary>
        /// Returns a new collection facade over memberCollection on each call.
        /// </summary>
        IPmPlatforms IPmSCALEXIOPlatform.Platforms
        {
            get
            {
                STAInvoker.STACallWrapper<IPmPlatforms> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<IPmPlatforms>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmPlatforms>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_Platforms");
                    return this.m_STAInvoker.Call<IPmPlatforms>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return Platforms;
                }
            }
        }

        /// <summary>
        /// Forwards to the public RealTimeApplication. Its NullReferenceException for a
        /// disconnected platform reaches the caller here and is not turned into null.
        /// </summary>
        IPmControllableRealTimeApplication IPmSCALEXIOPlatform.RealTimeApplication
        {
            get
            {
                STAInvoker.STACallWrapper<IPmControllableRealTimeApplication> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<IPmControllableRealTimeApplication>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmControllableRealTimeApplication>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_RealTimeApplication");
                    return this.m_STAInvoker.Call<IPmControllableRealTimeApplication>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return this.RealTimeApplication;
                }
            }
        }

        /// <summary>
        /// Name, DisplayName and UniqueName resolve to members not declared in this class; these
        /// wrappers add only the thread marshalling and the flag scope.
        /// </summary>
        string IPmSCALEXIOPlatform.Name
        {
            get
            {
                STAInvoker.STACallWrapper<string> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_Name");
                    return this.m_STAInvoker.Call<string>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return Name;
                }
            }
        }

        string IPmSCALEXIOPlatform.DisplayName
        {
            get
            {
                STAInvoker.STACallWrapper<string> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_DisplayName");
                    return this.m_STAInvoker.Call<string>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return DisplayName;
                }
            }
        }

        string IPmSCALEXIOPlatform.UniqueName
        {
            get
            {
                STAInvoker.STACallWrapper<string> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_UniqueName");
                    return this.m_STAInvoker.Call<string>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return UniqueName;
                }
            }
        }

        /// <summary>
        /// Same pattern around the inherited IsAssignable value.
        /// </summary>
        bool IPmSCALEXIOPlatform.IsAssignable
        {
            get
            {
                STAInvoker.STACallWrapper<bool> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_IsAssignable");
                    return this.m_STAInvoker.Call<bool>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return IsAssignable;
                }
            }
        }

        /// <summary>
        /// Same pattern around the inherited connection state.
        /// </summary>
        ConnectionState IPmSCALEXIOPlatform.ConnectionState
        {
            get
            {
                STAInvoker.STACallWrapper<ConnectionState> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<ConnectionState>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<ConnectionState>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_ConnectionState");
                    return this.m_STAInvoker.Call<ConnectionState>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return ConnectionState;
                }
            }
        }

        /// <summary>
        /// Same pattern around the inherited capabilities.
        /// </summary>
        Capabilities IPmSCALEXIOPlatform.Capabilities
        {
            get
            {
                STAInvoker.STACallWrapper<Capabilities> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<Capabilities>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<Capabilities>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_Capabilities");
                    return this.m_STAInvoker.Call<Capabilities>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return Capabilities;
                }
            }
        }

        /// <summary>
        /// this.Type resolves to a member not declared here, separate from ProvidedPlatformType
        /// above.
        /// </summary>
        PlatformType IPmSCALEXIOPlatform.Type
        {
            get
            {
                STAInvoker.STACallWrapper<PlatformType> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<PlatformType>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<PlatformType>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_Type");
                    return this.m_STAInvoker.Call<PlatformType>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return this.Type;
                }
            }
        }

        /// <summary>
        /// Same pattern around the current calibration state. HandleApplication and
        /// PrepareMemberDevices read this state through their own paths.
        /// </summary>
        PlatformCalibrationState IPmSCALEXIOPlatform.CalibrationState
        {
            get
            {
                STAInvoker.STACallWrapper<PlatformCalibrationState> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<PlatformCalibrationState>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<PlatformCalibrationState>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_CalibrationState");
                    return this.m_STAInvoker.Call<PlatformCalibrationState>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return CalibrationState;
                }
            }
        }

        /// <summary>
        /// Same pattern around the proposed calibration state.
        /// </summary>
        PlatformProposedCalibrationState IPmSCALEXIOPlatform.ProposedCalibrationState
        {
            get
            {
                STAInvoker.STACallWrapper<PlatformProposedCalibrationState> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<PlatformProposedCalibrationState>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<PlatformProposedCalibrationState>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_ProposedCalibrationState");
                    return this.m_STAInvoker.Call<PlatformProposedCalibrationState>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return ProposedCalibrationState;
                }
            }
        }

        /// <summary>
        /// Same pattern around the IO platforms collection.
        /// </summary>
        IPmIOPlatforms IPmSCALEXIOPlatform.IOPlatforms
        {
            get
            {
                STAInvoker.STACallWrapper<IPmIOPlatforms> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<IPmIOPlatforms>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IPmIOPlatforms>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_IOPlatforms");
                    return this.m_STAInvoker.Call<IPmIOPlatforms>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return IOPlatforms;
                }
            }
        }

        /// <summary>
        /// Same pattern around the measurement state.
        /// </summary>
        MeasurementState IPmSCALEXIOPlatform.MeasurementState
        {
            get
            {
                STAInvoker.STACallWrapper<MeasurementState> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<MeasurementState>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<MeasurementState>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_MeasurementState");
                    return this.m_STAInvoker.Call<MeasurementState>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return MeasurementState;
                }
            }
        }

        /// <summary>
        /// Same pattern; the variable descriptions are returned as a plain object.
        /// </summary>
        object IPmSCALEXIOPlatform.VariableDescriptions
        {
            get
            {
                STAInvoker.STACallWrapper<Object> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<Object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<Object>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_VariableDescriptions");
                    return this.m_STAInvoker.Call<Object>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return VariableDescriptions;
                }
            }
        }

        /// <summary>
        /// Same pattern for the active variable description.
        /// </summary>
        object IPmSCALEXIOPlatform.ActiveVariableDescription
        {
            get
            {
                STAInvoker.STACallWrapper<Object> getStaDeleg;
                if (this.m_STAInvoker.InvokeRequired)
                {
                    getStaDeleg = (STAInvoker.STACallWrapper<Object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<Object>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.get_ActiveVariableDescription");
                    return this.m_STAInvoker.Call<Object>(getStaDeleg);
                }

                using (new AutomationFlag(true))
                {
                    return ActiveVariableDescription;
                }
            }
        }

        /// <summary>
        /// Methods follow the same pattern. For value-returning ones, Call hands back the result
        /// computed on the STA thread.
        /// </summary>
        bool IPmSCALEXIOPlatform.CanStopOnlineCalibration()
        {
            STAInvoker.STACallWrapper<bool> getStaDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                getStaDeleg = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.CanStopOnlineCalibration");
                return this.m_STAInvoker.Call<bool>(getStaDeleg);
            }

            using (new AutomationFlag(true))
            {
                return CanStopOnlineCalibration();
            }
        }

        /// <summary>
        /// Void members use STACallWrapperVoid and return right after Call, so the body does not
        /// run a second time on the calling thread.
        /// </summary>
        void IPmSCALEXIOPlatform.StartOnlineCalibration()
        {
            STAInvoker.STACallWrapperVoid runVoidDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                runVoidDeleg = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.StartOnlineCalibration");
                this.m_STAInvoker.Call(runVoidDeleg);
                return;
            }

            using (new AutomationFlag(true))
            {
                StartOnlineCalibration();
            }
        }

        /// <summary>
        /// Same void pattern for stopping online calibration.
        /// </summary>
        void IPmSCALEXIOPlatform.StopOnlineCalibration()
        {
            STAInvoker.STACallWrapperVoid runVoidDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                runVoidDeleg = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.StopOnlineCalibration");
                this.m_STAInvoker.Call(runVoidDeleg);
                return;
            }

            using (new AutomationFlag(true))
            {
                StopOnlineCalibration();
            }
        }

        /// <summary>
        /// The four arguments are passed to Call along with the delegate. The direct branch calls
        /// the public method, which checks the connection and forwards to the automation facade.
        /// </summary>
        void IPmSCALEXIOPlatform.LoadRealtimeApplicationControlled(string ApplicationFullPath, bool StopCurrentlyRunningApplication, bool StartAfterLoading, ReducedCompatibilityBehavior ReducedCompatibilityBehavior)
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid<string, bool, bool, ReducedCompatibilityBehavior> runVoidDeleg = (STAInvoker.STACallWrapperVoid<string, bool, bool, ReducedCompatibilityBehavior>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string, bool, bool, ReducedCompatibilityBehavior>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.LoadRealtimeApplicationControlled");
                this.m_STAInvoker.Call(runVoidDeleg, ApplicationFullPath, StopCurrentlyRunningApplication, StartAfterLoading, ReducedCompatibilityBehavior);
                return;
            }

            using (new AutomationFlag(true))
            {
                this.LoadRealtimeApplicationControlled(ApplicationFullPath, StopCurrentlyRunningApplication, StartAfterLoading, ReducedCompatibilityBehavior);
            }
        }

        /// <summary>
        /// Same pattern for the measurement start check.
        /// </summary>
        bool IPmSCALEXIOPlatform.CanStartMeasurement()
        {
            STAInvoker.STACallWrapper<bool> getStaDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                getStaDeleg = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.CanStartMeasurement");
                return this.m_STAInvoker.Call<bool>(getStaDeleg);
            }

            using (new AutomationFlag(true))
            {
                return CanStartMeasurement();
            }
        }

        /// <summary>
        /// Same pattern for the measurement stop check.
        /// </summary>
        bool IPmSCALEXIOPlatform.CanStopMeasurement()
        {
            STAInvoker.STACallWrapper<bool> getStaDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                getStaDeleg = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.CanStopMeasurement");
                return this.m_STAInvoker.Call<bool>(getStaDeleg);
            }

            using (new AutomationFlag(true))
            {
                return CanStopMeasurement();
            }
        }

        /// <summary>
        /// Same void pattern for starting a measurement. The public StartMeasurement runs within
        /// the flag scope.
        /// </summary>
        void IPmSCALEXIOPlatform.StartMeasurement()
        {
            STAInvoker.STACallWrapperVoid runVoidDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                runVoidDeleg = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.StartMeasurement");
                this.m_STAInvoker.Call(runVoidDeleg);
                return;
            }

            using (new AutomationFlag(true))
            {
                StartMeasurement();
            }
        }

        /// <summary>
        /// Same void pattern for stopping a measurement.
        /// </summary>
        void IPmSCALEXIOPlatform.StopMeasurement()
        {
            STAInvoker.STACallWrapperVoid runVoidDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                runVoidDeleg = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.StopMeasurement");
                this.m_STAInvoker.Call(runVoidDeleg);
                return;
            }

            using (new AutomationFlag(true))
            {
                StopMeasurement();
            }
        }

        /// <summary>
        /// Single-argument variant. The direct branch calls LoadRealtimeApplication, which is not
        /// declared in this class.
        /// </summary>
        void IPmSCALEXIOPlatform.LoadRealtimeApplication(string ApplicationFullPath)
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid<string> runVoidDeleg = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.LoadRealtimeApplication");
                this.m_STAInvoker.Call(runVoidDeleg, ApplicationFullPath);
                return;
            }

            using (new AutomationFlag(true))
            {
                LoadRealtimeApplication(ApplicationFullPath);
            }
        }

        /// <summary>
        /// Same void pattern for connecting.
        /// </summary>
        void IPmSCALEXIOPlatform.Connect()
        {
            STAInvoker.STACallWrapperVoid runVoidDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                runVoidDeleg = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Connect");
                this.m_STAInvoker.Call(runVoidDeleg);
                return;
            }

            using (new AutomationFlag(true))
            {
                Connect();
            }
        }

        /// <summary>
        /// Same void pattern for disconnecting.
        /// </summary>
        void IPmSCALEXIOPlatform.Disconnect()
        {
            STAInvoker.STACallWrapperVoid runVoidDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                runVoidDeleg = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Disconnect");
                this.m_STAInvoker.Call(runVoidDeleg);
                return;
            }

            using (new AutomationFlag(true))
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Same pattern for the online calibration start check.
        /// </summary>
        bool IPmSCALEXIOPlatform.CanStartOnlineCalibration()
        {
            STAInvoker.STACallWrapper<bool> getStaDeleg;
            if (this.m_STAInvoker.InvokeRequired)
            {
                getStaDeleg = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.CanStartOnlineCalibration");
                return this.m_STAInvoker.Call<bool>(getStaDeleg);
            }

            using (new AutomationFlag(true))
            {
                return CanStartOnlineCalibration();
            }
        }

        

        #endregion

        #region MessageHandling Helper

        #endregion

        /// <summary>
        /// Event handler for download of applications
        /// </summary>
        /// <param name="appPath">absolute path of the desired application</param>
        public override void HandleApplication(string appPath)
        {
            // The progress scope covers the whole operation, license check included, and ends when
            // the using block exits. The finally below reopens the PowerOn gate whether the
            // license check fails, the load returns, or an exception escapes.
            using (new ScopedProgressHelper(ProgressedSubActivities.RTApplicationLoading, progressHelper, this.AssignedPlatform, ProgressSupportActivity.Operational))
            {
                try
                {
                    if (LicenseCheck() == true)
                    {
                        bCheckIfDownloadAllowed = false; //no transactionstate.poweron event allowed

                        // Both flags start as allowed and are then narrowed by the cases below.
                        IsMeasuringAllowed = true;
                        IsStartOnlineCalibrationAllowed = true;

                        //check if somewhere an application was selected:
                        if (String.IsNullOrEmpty(appPath))
                        {
                            //no Application is available, therefore lock measurement and online calibration:
                            IsMeasuringAllowed = false;
                            IsStartOnlineCalibrationAllowed = false;
                        }
                        else
                        {
                            // if the download has been started via PM UI we always want to stop + load and start afterwards in case of ControllabeRealtimeApplication
                            ControllableRealTimeApplication app = null;
                            IRTApplicationSupportingPlatform appSupporting = this.AssignedPlatform as IRTApplicationSupportingPlatform;
                            if (appSupporting != null)
                            {
                                // The options are combined as flags. Example: in calibration state
                                // with EnforceStartingRealtimeApplication set, option becomes
                                // RTProcessingUnitNotReset | RunInCalibrationState |
                                // StartAfterLoading | StopCurrentApplication. Outside calibration,
                                // with neither setting on, it is RTProcessingUnitNotReset combined
                                // with Default.
                                LoadOption option = LoadOption.RTProcessingUnitNotReset;
                                // in case of calibration state sync we have to load the RTApp in calibration state as well
                                if ((PlatformCalibrationState)this.GetPlatformState(PlatformStates.Calibration) == PlatformCalibrationState.Calibration)
                                {
                                    option |= LoadOption.RunInCalibrationState;
                                }

                                // StartAfterLoading is set when either setting asks for it.
                                // Stopping the current application is added only when the enforce
                                // setting is on.
                                option |= ((this.generalSettings as SCALEXIOGeneralSettings).EnforceStartingRealtimeApplication || (this.generalSettings as SCALEXIOGeneralSettings).StartRealtimeApplicationAfterLoading) ? LoadOption.StartAfterLoading : LoadOption.Default;

                                if ((this.generalSettings as SCALEXIOGeneralSettings).EnforceStartingRealtimeApplication)
                                {
                                    option |= LoadOption.StopCurrentApplication;
                                }
                                // The as-cast yields null if the loader returns something other
                                // than a ControllableRealTimeApplication. That null is then
                                // treated like a failed load, and it is also the result when the
                                // platform does not support real-time applications.
                                app = appSupporting.LoadRTApplication(appPath, option) as ControllableRealTimeApplication;
                            }
                            // after download / starting of previosly loaded application, check state:
                            if (app != null)
                            {
                                // determine if measurement and online calibration can be done after selecting an application to download:
                                CheckApplicationState(app.State);
                            }

                            // Flags after the load: with no application, both are blocked. A
                            // running application with calibration state Undefined blocks only
                            // measuring. A running application in any other calibration state
                            // blocks both. A loaded application that is not running leaves both
                            // allowed.
                            if (app == null)
                            {
                                //no Application was loaded, therefore lock measurement and online calibration:
                                IsMeasuringAllowed = false;
                                IsStartOnlineCalibrationAllowed = false;
                            }
                            else if (app != null && app.State == ApplicationState.Running)
                            {
                                // online calibration is possible after the download of an application even if the processing unit is not in calibration mode
                                if (this.CalibrationState == PlatformCalibrationState.Undefined)
                                {
                                    IsMeasuringAllowed = false;
                                }
                                else
                                {
                                    IsStartOnlineCalibrationAllowed = false;
                                    IsMeasuringAllowed = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        //No License available for loading the daqboard.
                        IsMeasuringAllowed = false;
                        IsStartOnlineCalibrationAllowed = false;
                    }
                }
                finally
                {
                    bCheckIfDownloadAllowed = true; //TransactionState.PowerOn event allowed from now on.
                }
            }
        }

        /// <summary>
        /// One invoker per adapter, created with the instance. Every explicit interface member asks
        /// it whether to marshal.
        /// </summary>
        private torneTec.Common.Automation.STAInvoker m_STAInvoker = new torneTec.Common.Automation.STAInvoker();
        /// <summary>
        /// Gate shared with the transaction handler. HandleApplication clears it for the duration
        /// of a load and its finally sets it back, so PowerOn transactions arriving meanwhile are
        /// neither allowed nor cancelled by this adapter.
        /// </summary>
        private bool bCheckIfDownloadAllowed = true;


        /// <summary>
        /// Subscribed in Create to TransactionStateChanging. It judges only a committed PowerOn
        /// transaction that lists this platform's PoName among the affected platforms, and only
        /// while the gate is open and a platform is assigned. In every other case e.Cancel is left
        /// as it was.
        /// </summary>
        void poTransaction_TransactionStateChanged(object sender, TransactionStateEventArgs e)
        {
            #region Check Download ControlDesk Files
            if (e.Transaction == TransactionType.PowerOn)
            {
                // prepare load of applications only if no application is currently loaded and transaction is committed.
                // moreover, the currency of the desired platform must be aware of this event or load will not happen.
                if ((e.NewValue == TransactionState.Committed) && (bCheckIfDownloadAllowed) && (this.AssignedPlatform != null))
                {
                    if ((e.AffectedPlatforms != null) && e.AffectedPlatforms.Contains(this.AssignedPlatform.PoName))
                    {
                        //with new FS-based daq member devices handling, it is only true in case of online calibration!
                        if ((PlatformCalibrationState)GetPlatformState(PlatformStates.Calibration) == PlatformCalibrationState.Calibration)
                        {
                            // In calibration state the transaction is explicitly allowed. In any
                            // other state a message naming the platform is submitted and the
                            // transaction is cancelled.
                            e.Cancel = false;
                        }
                        else
                        {
                            this.MessageWrapper.Submit(BasePlatformNG.NewMessageWithModuleName(new torneTec.PlatformManagement.PlatformObjects.Messages.IDS_DISCONNECT_IMPOSSIBLE(this.AssignedPlatform.PoName), this.AssignedPlatform.PoName));

                            e.Cancel = true;
                        }
                    }
                }

            }
            #endregion


        }

        /// <summary>
        /// Only ApplicationState.Loaded produces output: a child message naming the platform and
        /// applicationPath is submitted without waiting for a reply. Other states, or a null
        /// message handler, do nothing. The platform name falls back to the PlatformType text when
        /// PlatformName is null or empty.
        /// </summary>
        private void CheckApplicationState(ApplicationState state)
        {
            if (m_MsgHandler != null)
            {
                switch (state)
                {
                    case ApplicationState.Loaded:
                        String pName;
                        IDS_APP_UNDEFINED_NO_ONLINECALIBRATION subMsg;
                        pName = String.IsNullOrEmpty(this.PlatformName) ? this.PlatformType.ToString() : this.PlatformName;
                        subMsg = new IDS_APP_UNDEFINED_NO_ONLINECALIBRATION(pName, this.applicationPath);
                        ((IMessageHandler)m_MsgHandler).SubmitAndForgetChildMessage(subMsg.MessageCode, subMsg.Severity, subMsg.DialogFormat, subMsg.Parameters, null);
                        break;
                }

            }
        }

        /// <summary>
        /// Builds a license set from the factory obtained through the service provider and adds one
        /// container, chosen by single- or multi-system mode. A failed check, or a COMException
        /// inside the try, submits the same error message and returns false. The factory lookup and
        /// Create run before the try, so their exceptions propagate, as does any non-COM exception.
        /// </summary>
        bool LicenseCheck()
        {
            bool bReturn = true;
            Object lsFactory = GetFromServiceProvider<ILicenseSetFactory>();
            ILicenseSetFactory lSetFactory = lsFactory as ILicenseSetFactory;
            ILicenseSet lSet = lSetFactory.Create();


            try
            {
                if (base.IsSingleSystem)
                {
                    lSet.Informations.AddContainer("torneTec.DSC2510Device.1");
                }
                else
                {
                    lSet.Informations.AddContainer("torneTec.SCALEXIOMC.1");
                }

                // Check ControlDesk license:
                if (!lSet.CheckLicenses())
                {
                    lSet.SubmitErrorMessage(2, new String[] { PoExperimentName }, 6, 1823, PoExperimentName, false, "");
                    bReturn = false;
                }
            }
            catch (COMException )
            {
                lSet.SubmitErrorMessage(2, new String[] { PoExperimentName }, 6, 1823, PoExperimentName, false, "");
                bReturn = false;
            }

            return bReturn;
        }


        /// <summary>
        /// The handler is subscribed only when base creation succeeds, using the feature manager
        /// that the base class holds afterwards. Dispose removes the same handler from the same
        /// source.
        /// </summary>
        public override bool Create(object featureManager, object configuration)
        {
            bool ret = base.Create(featureManager, configuration);
            if (ret)
            {
                ITransactionStateEvents tse = base.FeatureManager as ITransactionStateEvents;
                if (tse != null)
                {
                    tse.TransactionStateChanging += new EventHandler<TransactionStateEventArgs>(poTransaction_TransactionStateChanged);
                }
            }
            return ret;
        }
    }
}
