// Stand-in for the SCALEXIO hardware as the host sees it on the network (torneTec.PlatformManagement.PlatformObjects):
// its register and information data, its hardware tree, the real-time applications loaded on it, and its automation object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.PlatformObjects.DownloadManager;

namespace torneTec.PlatformManagement.PlatformObjects
{
    public class SCALEXIOPlatform : IPlatform, IPlatformRegister, IPlatformInformation, IRTApplicationSupportingPlatform, IHardwareTree,
        IPmSCALEXIOIdentificationInformation, IPmSCALEXIOSoftwareInformation, IPmSCALEXIOHardwareInformation
    {
        private readonly List<ControllableRealTimeApplication> applications = new List<ControllableRealTimeApplication>();

        public SCALEXIOPlatform(string boardName, string ipAddress, string macAddress, int identifier)
        {
            BoardName = boardName;
            Identifier = identifier;
            RegisterInfo = new PlatformRegisterInfo { IPAddress = ipAddress, MACAddress = macAddress };
            HardwareNodes.Add(new HardwareNode("ProcessorBoard", new PlatformFacade()));
            AutomationObject = new SCALEXIOPlatformAutomation(this);
        }

        public string PoName => BoardName;
        public PlatformRegisterInfo RegisterInfo { get; }
        public IPmSCALEXIOPlatform AutomationObject { get; }
        public List<IHardwareNode> HardwareNodes { get; } = new List<IHardwareNode>();
        /// <summary>The parts of the applications loaded from now on; none: one part named after the application, ID 1.</summary>
        public List<RealTimeApplicationPart> ApplicationParts { get; } = new List<RealTimeApplicationPart>();

        #region Identification, software and hardware data
        public string BoardType { get; set; }
        public int Identifier { get; }
        public string BoardName { get; }
        public string IPAddress => RegisterInfo.IPAddress;
        public string MACAddress => RegisterInfo.MACAddress;
        public string FirmwareVersion { get; set; }
        public string LastFirmwareUpdate { get; set; }
        public string FPGAVersion { get; set; }
        public string LastFPGAUpdate { get; set; }
        public string FPGACoreVersion { get; set; }
        public string BIOSVersion { get; set; }
        public string ProductVersion { get; set; }
        public double Frequency { get; set; }
        public string CPU { get; set; }
        public int RAMSize { get; set; }
        public int FlashDriveSize { get; set; }
        #endregion

        public object GetPlatformInformation(PlatformInformation information)
        {
            switch (information)
            {
                case PlatformInformation.BoardName: return BoardName;
                case PlatformInformation.IPAddress: return IPAddress;
                case PlatformInformation.Identifier: return Identifier;
                default: return null;
            }
        }

        public IEnumerable<IHardwareNode> FindNodes(Func<IHardwareNode, bool> match) => HardwareNodes.Where(match).ToList();

        public IRealTimeApplications RTApplications => new RealTimeApplications(applications.Where(a => a.State != ApplicationState.Unloaded));

        public ControllableRealTimeApplication CurrentApplication => applications.LastOrDefault(a => a.State != ApplicationState.Unloaded);

        public IRealTimeApplication LoadRTApplication(string path, LoadOption option)
        {
            if ((option & LoadOption.StopCurrentApplication) != 0)
            {
                applications.ForEach(a => a.Stop());
            }
            string name = Path.GetFileNameWithoutExtension(path);
            var parts = ApplicationParts.Count > 0 ? ApplicationParts.ToArray() : new[] { new RealTimeApplicationPart(name, 1) };
            var application = new ControllableRealTimeApplication(name, parts);
            applications.RemoveAll(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
            applications.Add(application);
            if ((option & LoadOption.StartAfterLoading) != 0)
            {
                application.Start();
            }
            return application;
        }

        private class RealTimeApplications : List<IRealTimeApplication>, IRealTimeApplications
        {
            public RealTimeApplications(IEnumerable<IRealTimeApplication> applications) : base(applications) { }
        }

        private class PlatformFacade : IPlatformFacade { }

        private class HardwareNode : IHardwareNode
        {
            private readonly object softwareFacade;

            public HardwareNode(string hardwareType, object softwareFacade)
            {
                HardwareType = hardwareType;
                this.softwareFacade = softwareFacade;
            }

            public string HardwareType { get; }
            public object GetPropertyFacade(PropertyFacadeType type) => type == PropertyFacadeType.Software ? softwareFacade : null;
        }
    }

    /// <summary>The platform's own automation object; members the adapter does not call are not supported.</summary>
    public class SCALEXIOPlatformAutomation : IPmSCALEXIOPlatform
    {
        private readonly SCALEXIOPlatform platform;

        public SCALEXIOPlatformAutomation(SCALEXIOPlatform platform)
        {
            this.platform = platform;
        }

        public IPmSCALEXIOIdentificationInformation Identification => platform;
        public IPmSCALEXIOSoftwareInformation Software => platform;
        public IPmSCALEXIOHardwareInformation BoardHardware => platform;
        public IPmControllableRealTimeApplication RealTimeApplication => platform.CurrentApplication;

        public void LoadRealtimeApplicationControlled(string ApplicationFullPath, bool StopCurrentlyRunningApplication, bool StartAfterLoading, ReducedCompatibilityBehavior ReducedCompatibilityBehavior) =>
            platform.LoadRTApplication(ApplicationFullPath, (StopCurrentlyRunningApplication ? LoadOption.StopCurrentApplication : LoadOption.Default) | (StartAfterLoading ? LoadOption.StartAfterLoading : LoadOption.Default));

        public IPmSCALEXIOPlatformConnectionSettings ConnectionSettings => throw new NotSupportedException();
        public IPmSCALEXIOGeneralSettings GeneralSettings => throw new NotSupportedException();
        public IPmSCALEXIOAssignment Assignment => throw new NotSupportedException();
        public IPmPlatforms Platforms => throw new NotSupportedException();
        public string Name => throw new NotSupportedException();
        public string DisplayName => throw new NotSupportedException();
        public string UniqueName => throw new NotSupportedException();
        public bool IsAssignable => throw new NotSupportedException();
        public ConnectionState ConnectionState => throw new NotSupportedException();
        public Capabilities Capabilities => throw new NotSupportedException();
        public PlatformType Type => throw new NotSupportedException();
        public PlatformCalibrationState CalibrationState => throw new NotSupportedException();
        public PlatformProposedCalibrationState ProposedCalibrationState => throw new NotSupportedException();
        public IPmIOPlatforms IOPlatforms => throw new NotSupportedException();
        public MeasurementState MeasurementState => throw new NotSupportedException();
        public object VariableDescriptions => throw new NotSupportedException();
        public object ActiveVariableDescription => throw new NotSupportedException();
        public bool CanStartMeasurement() => throw new NotSupportedException();
        public bool CanStopMeasurement() => throw new NotSupportedException();
        public void StartMeasurement() => throw new NotSupportedException();
        public void StopMeasurement() => throw new NotSupportedException();
        public bool CanStartOnlineCalibration() => throw new NotSupportedException();
        public bool CanStopOnlineCalibration() => throw new NotSupportedException();
        public void StartOnlineCalibration() => throw new NotSupportedException();
        public void StopOnlineCalibration() => throw new NotSupportedException();
        public void Connect() => throw new NotSupportedException();
        public void Disconnect() => throw new NotSupportedException();
        public void LoadRealtimeApplication(string ApplicationFullPath) => throw new NotSupportedException();
    }
}
