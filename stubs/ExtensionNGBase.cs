// Stand-in for the host's experiment adapter framework (torneTec.PlatformAdapterObjects): the abstract base that the
// SCALEXIO experiment adapter derives from, with the host's own calls that add members, connect, disconnect, load and measure.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Automation;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.DAQServices;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.PlatformObjects;
using torneTec.PlatformObjects.Common;
using Host = torneTec.PlatformManagement.Foundation;

namespace torneTec.PlatformAdapterObjects
{
    public delegate bool IsDisconnectedDelegate();
    public delegate bool IsAutomatedDelegate();

    public enum SupportedPages { ReferencePage }

    [AttributeUsage(AttributeTargets.Class)]
    public class WizardPagesAttribute : Attribute
    {
        public WizardPagesAttribute(SupportedPages pages) { }
    }

    public abstract class ExtensionNGBase : IDisposable
    {
        protected ExtensionNGExperimentFacade experimentFacade;
        protected Type substituteType;
        protected Type assignmentFacadeType;
        protected RasterCapabilities rasterCapabilities;
        protected GeneralSettings generalSettings;
        protected ServiceType measurementServiceType;
        protected List<PlatformBaseSubstitute> memberCollection = new List<PlatformBaseSubstitute>();
        protected PlatformBaseSubstitute substituteSingle;
        protected string applicationPath;
        protected DAQSystem daqSystem;
        protected object progressHelper;

        #region Host values
        public object FeatureManager { get; private set; }
        public AssignmentFacade<AssignmentInfo> Assignment { get; private set; }
        public GeneralSettings GeneralSettings => generalSettings;
        public ExtensionNGExperimentFacade ExperimentFacade => experimentFacade;
        public IPlatform AssignedPlatform { get; private set; }
        public object AssignedAutomationFacade { get; private set; }
        public MessageWrapper MessageWrapper { get; } = new MessageWrapper();
        public string Name { get; set; } = "SCALEXIO";
        public string DisplayName => Name;
        public string UniqueName => Name;
        public string PlatformName => Name;
        public string PoExperimentName { get; set; } = "Experiment";
        public PlatformType PlatformType => ProvidedPlatformType;
        public PlatformType Type => ProvidedPlatformType;
        public bool IsAssignable => true;
        public Capabilities Capabilities => Capabilities.Measurement | Capabilities.Calibration;
        public ConnectionState ConnectionState => AssignedPlatform == null ? ConnectionState.Disconnected : ConnectionState.Connected;
        public PlatformCalibrationState CalibrationState { get; private set; }
        public PlatformProposedCalibrationState ProposedCalibrationState { get; set; }
        public MeasurementState MeasurementState { get; private set; }
        public IPmIOPlatforms IOPlatforms => null;
        public object VariableDescriptions => Members.Select(m => m.VariableDescription).ToArray();
        public object ActiveVariableDescription => Members.Select(m => m.VariableDescription).FirstOrDefault();
        public virtual string ActiveVariableDescriptionInternal => ((ActiveVariableDescription as VariableDescription)?.Information.Name) ?? "";
        public bool IsSingleSystem => substituteSingle != null;
        public bool IsMultiSystem { get; set; }
        public bool IsMeasuringAllowed { get; set; } = true;
        public bool IsStartOnlineCalibrationAllowed { get; set; } = true;
        public bool IsPlatformDirty { get; set; }
        public DAQSystem DAQSystem { get => daqSystem; set => daqSystem = value; }
        public virtual IPlatformFacade AssignedPlatforms => null;
        public abstract PlatformType ProvidedPlatformType { get; }

        private IEnumerable<PlatformBaseSubstitute> Members => substituteSingle != null ? new[] { substituteSingle } : memberCollection;
        #endregion

        #region Host calls
        public virtual bool Create(object featureManager, object configuration)
        {
            FeatureManager = featureManager;
            IsDisconnectedDelegate isDisconnected = () => AssignedPlatform == null;
            IsAutomatedDelegate isAutomated = () => AutomationFlag.IsAutomated;
            Assignment = (AssignmentFacade<AssignmentInfo>)Activator.CreateInstance(assignmentFacadeType, isDisconnected, isAutomated, this);
            Assignment.CalculateEditables();
            return true;
        }

        /// <summary>Adds a member for a variable description that the adapter accepts, with the device of the driver.</summary>
        public bool AddMember(VariableDescription variableDescription, _Device device)
        {
            if (!CheckVarDescTypeMP(variableDescription)) return false;
            var member = (PlatformBaseSubstitute)Activator.CreateInstance(substituteType);
            member.featureManager = FeatureManager;
            member.VariableDescription = variableDescription;
            member.DeviceName = variableDescription.Information.Name;
            member.ComDevice = device;
            if (substituteSingle == null && memberCollection.Count == 0)
            {
                substituteSingle = member;
            }
            else
            {
                if (substituteSingle != null) memberCollection.Add(substituteSingle);
                substituteSingle = null;
                memberCollection.Add(member);
            }
            return true;
        }

        public void Connect()
        {
            if (!Assignment.CheckAssignmentInfos()) return;
            bool byMac = Assignment.Mode == AssignmentMode.MacAddress;
            SCALEXIOPlatform platform = ((Host.FeatureManager)FeatureManager).Platforms.FirstOrDefault(p => byMac
                ? string.Equals(p.RegisterInfo.MACAddress, Assignment.MACAddress, StringComparison.OrdinalIgnoreCase)
                : p.RegisterInfo.IPAddress == Assignment.NetClient);
            if (platform == null) return;
            AssignedPlatform = platform;
            AssignedAutomationFacade = platform.AutomationObject;
            Assignment.CalculateEditables();
            ManageCOMDeviceConnection();
        }

        public void Disconnect()
        {
            AssignedPlatform = null;
            AssignedAutomationFacade = null;
            Assignment.CalculateEditables();
            ManageCOMDeviceConnection();
        }

        public void LoadRealtimeApplication(string path)
        {
            applicationPath = path;
            HandleApplication(path);
        }

        public void StartMeasurement()
        {
            PrepareMemberDevices();
            if (IsMeasuringAllowed) MeasurementState = MeasurementState.Running;
        }

        public void StopMeasurement() => MeasurementState = MeasurementState.Stopped;
        public bool CanStartMeasurement() => AssignedPlatform != null && IsMeasuringAllowed && MeasurementState != MeasurementState.Running;
        public bool CanStopMeasurement() => MeasurementState == MeasurementState.Running;

        public void StartOnlineCalibration()
        {
            if (CanStartOnlineCalibration()) CalibrationState = PlatformCalibrationState.Calibration;
        }

        public void StopOnlineCalibration() => CalibrationState = PlatformCalibrationState.Undefined;
        public bool CanStartOnlineCalibration() => AssignedPlatform != null && IsStartOnlineCalibrationAllowed && CalibrationState != PlatformCalibrationState.Calibration;
        public bool CanStopOnlineCalibration() => CalibrationState == PlatformCalibrationState.Calibration;

        public object GetPlatformState(PlatformStates state) => state == PlatformStates.Calibration ? (object)CalibrationState : MeasurementState;

        public void CheckIsPlatformDirty(string propertyName, object oldValue, object newValue)
        {
            if (!object.Equals(oldValue, newValue)) IsPlatformDirty = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Overridables
        public abstract bool CheckVarDescType(object oVarDesc);
        protected abstract bool CheckVarDescTypeMP(VariableDescription variableDescription);
        protected abstract void ManageCOMDeviceConnection();
        public abstract bool RefreshPlatformTree();
        protected virtual void PrepareMemberDevices() { }
        public virtual void HandleApplication(string appPath) { }
        protected virtual void Dispose(bool disposing) { }

        public virtual bool HasInformation(ExtensionInformation information) => information == ExtensionInformation.Name;
        public virtual object GetInformation(ExtensionInformation information) => information == ExtensionInformation.Name ? Name : null;
        #endregion

        protected void HandleStack(int nError)
        {
            if (nError != 0) MessageLog.Add(Severity.Error, PlatformManagementConstants.s_PlatformManagement, 0, nError, new object[] { Name });
        }

        protected T GetFromServiceProvider<T>() where T : class => (FeatureManager as IServiceProvider)?.GetService(typeof(T)) as T;
    }

    public abstract class ExtensionNGExperimentFacade
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private readonly Dictionary<string, Common.ComBase.Strings> visualisations = new Dictionary<string, Common.ComBase.Strings>();
        protected ExtensionNGBase parent;

        protected ExtensionNGExperimentFacade(ExtensionNGBase owner)
        {
            parent = owner;
            InitializeProperties();
        }

        protected virtual void InitializeProperties() { }

        protected void AddProperty(string name, object value) => properties.Add(name, value);
        protected void SetPropertyVisualisation(string name, int kind, Common.ComBase.Strings texts) => visualisations[name] = texts;

        /// <summary>The host reads a device property and its texts.</summary>
        public object GetProperty(string name) => properties.TryGetValue(name, out object value) ? value : null;
        public Common.ComBase.Strings GetPropertyVisualisation(string name) => visualisations.TryGetValue(name, out var texts) ? texts : null;
    }

    public abstract class PlatformBaseSubstitute
    {
        private object variableDescription;
        protected internal object featureManager;

        public object VariableDescription
        {
            get { return variableDescription; }
            set
            {
                variableDescription = value;
                GetIDFromVarDesc();
            }
        }

        public string Identifier { get; set; }
        public _Device ComDevice { get; set; }
        public string DeviceName { get; set; }
        public virtual PlatformType ProvidedPlatformType => PlatformType.ComAdapter2PlatformA;

        public abstract void CreateComDevice();
        protected abstract void GetIDFromVarDesc();
    }

    public class SubstituteCollectionAutomationFacade : IPmPlatforms
    {
        private readonly List<PlatformBaseSubstitute> members;

        public SubstituteCollectionAutomationFacade(IEnumerable<PlatformBaseSubstitute> members)
        {
            this.members = members.ToList();
        }

        public int Count => members.Count;
        public object Item(int index) => members[index];
    }
}

namespace torneTec.PlatformAdapterObjects.ProgressHelper
{
    public enum ProgressedSubActivities { RTApplicationLoading }
    public enum ProgressSupportActivity { Operational }

    public sealed class ScopedProgressHelper : IDisposable
    {
        public ScopedProgressHelper(ProgressedSubActivities activity, object progressHelper, object platform, ProgressSupportActivity support) { }
        public void Dispose() { }
    }
}
