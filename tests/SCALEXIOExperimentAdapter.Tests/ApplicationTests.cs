// Load and control real-time applications, prepare the member devices for a measurement, and veto an unsafe power-on.
using System;
using System.Linq;
using torneTec.Common.DataTypes;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MessageHandler;
using torneTec.DAQServices;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.PlatformObjects.DownloadManager;
using torneTec.PlatformObjects.Common.Resources;
using Xunit;

namespace SCALEXIO.Tests
{
    public class ApplicationTests
    {
        [Fact]
        public void LoadingFromTheHostStopsAtTheLicenceCheck()
        {
            // Every Host constructor clears the static MessageLog.Entries, so the later
            // Assert.Single on the log sees only entries from this test.
            var host = new Host();
            host.AddMember();
            host.Connect();
            // Right after Connect, with one member and nothing loaded, the host still reports that
            // a measurement can start.
            Assert.True(host.Automation.CanStartMeasurement());

            // A plain LoadRealtimeApplication from the host stops at the licence check: it leaves
            // exactly one error entry, queries the licence service for one container, and adds no
            // application to the platform.
            host.Automation.LoadRealtimeApplication("/apps/Model.rta");
            Assert.False(host.Automation.CanStartMeasurement());
            Assert.False(host.Automation.CanStartOnlineCalibration());
            Assert.Equal("Error 6/1823 #2: Experiment", Assert.Single(MessageLog.Entries));
            // With a single member, the licence service is asked for this container; the
            // two-member test below shows that a second member changes the container requested.
            Assert.Equal(new[] { "torneTec.DSC2510Device.1" }, host.FeatureManager.LicenseService.Containers);
            Assert.Equal(0, host.Platform.RTApplications.Count);
        }

        [Fact]
        public void AMultiProcessorSetupAsksForTheMultiProcessorLicence()
        {
            var host = new Host();
            host.AddMember("CN1.trc");
            host.AddMember("CN2.trc");
            // Connect returns the same Host, so the load can be chained onto it; two members make
            // the licence request name a different container than in the one-member case.
            host.Connect().Automation.LoadRealtimeApplication("/apps/Model.rta");
            Assert.Equal(new[] { "torneTec.SCALEXIOMC.1" }, host.FeatureManager.LicenseService.Containers);
        }

        [Fact]
        public void LoadRealtimeApplicationControlledLoadsOnTheAssignedPlatform()
        {
            var host = new Host().Connect();
            // The two flag pairs used here lead to different end states: false, true leaves the
            // application Running and true, false leaves it only Loaded.
            host.Automation.LoadRealtimeApplicationControlled("/apps/First.rta", false, true, ReducedCompatibilityBehavior.Disabled);
            var first = (ControllableRealTimeApplication)host.Automation.RealTimeApplication;
            Assert.Equal("First", first.Name);
            Assert.Equal(ApplicationState.Running, first.State);

            host.Automation.LoadRealtimeApplicationControlled("/apps/Second.rta", true, false, ReducedCompatibilityBehavior.Disabled);
            var second = (ControllableRealTimeApplication)host.Automation.RealTimeApplication;
            Assert.Equal("Second", second.Name);
            Assert.Equal(ApplicationState.Loaded, second.State);
            // The reference kept from the first load now shows Stopped, so loading a second
            // application stops the first one rather than running both.
            Assert.Equal(ApplicationState.Stopped, first.State);
        }

        [Fact]
        public void LoadAndReadTheApplicationNeedAConnection()
        {
            var host = new Host();
            // Before Connect, reading the application throws a NullReferenceException carrying the
            // disconnected-access resource text, and a controlled load throws the same exception
            // type, so callers must catch that type.
            var error = Assert.Throws<NullReferenceException>(() => host.Automation.RealTimeApplication);
            Assert.Equal(CommonResources.IDS_ACCESS_NOTPOSSIBLE_IF_DISCONNECTED, error.Message);
            Assert.Throws<NullReferenceException>(() => host.Automation.LoadRealtimeApplicationControlled("/apps/A.rta", true, true, ReducedCompatibilityBehavior.Disabled));
        }

        [Fact]
        public void TheExperimentFacadeLoadsAndControlsApplications()
        {
            var host = new Host().Connect();
            // The facade is reached through its controllable-application interface, whose methods
            // report results as int codes instead of throwing.
            var facade = (IDeviceControllableRealtimeApplication)host.Adapter.ExperimentFacade;
            // The load returns 0, and with the default start settings the loaded application ends
            // Running.
            Assert.Equal(0, facade.LoadRealtimeApplication("/apps/Model.rta"));
            var application = host.Platform.CurrentApplication;
            Assert.Equal(ApplicationState.Running, application.State);

            // The loaded applications come back as an untyped out object that is an IUnknowns
            // collection; Cast and Single prove it holds exactly the platform's current
            // application.
            Assert.Equal(0, facade.GetLoadedRealtimeApplications(out object loaded));
            Assert.Same(application, ((IUnknowns)loaded).Cast<object>().Single());
            // While the application runs, both start and unload return 1; after a stop that
            // returns 0, start returns 0 again, and a stop with null also returns 0.
            Assert.Equal(1, facade.StartRealtimeApplication(application));
            Assert.Equal(1, facade.UnloadRealtimeApplication(application));
            Assert.Equal(0, facade.StopRealtimeApplication(application));
            Assert.Equal(0, facade.StartRealtimeApplication(application));
            Assert.Equal(0, facade.StopRealtimeApplication(null));
        }

        [Fact]
        public void WithoutTheStartFlagsTheFacadeOnlyLoads()
        {
            var host = new Host();
            // Both start flags are cleared before Connect, because SettingsTests shows that the
            // property-grid setters leave them unchanged while connected.
            host.Settings.StartRealtimeApplicationAfterLoading = false;
            host.Settings.EnforceStartingRealtimeApplication = false;
            host.Connect();
            var facade = (IDeviceControllableRealtimeApplication)host.Adapter.ExperimentFacade;
            facade.LoadRealtimeApplication("/apps/Model.rta");
            // With both flags off, the facade only loads; unloading then returns 0 and empties
            // RTApplications.
            Assert.Equal(ApplicationState.Loaded, host.Platform.CurrentApplication.State);
            Assert.Equal(0, facade.UnloadRealtimeApplication(host.Platform.CurrentApplication));
            Assert.Equal(0, host.Platform.RTApplications.Count);
        }

        [Fact]
        public void TheExperimentFacadeDescribesTheDevice()
        {
            // Device properties can be read from a Host that is not connected; the keys are looked
            // up exactly as spelled, including "Descripton".
            var facade = new Host().Adapter.ExperimentFacade;
            Assert.Equal(DeviceTypes.SCALEXIO, facade.GetProperty("DeviceTypeValue"));
            // DeviceTypeValue returns the enum value, while DeviceType returns a plain number.
            Assert.Equal(240, facade.GetProperty("DeviceType"));
            Assert.Equal("Download: the values of the working page are written to the hardware.", facade.GetProperty("DeviceMemoryPageDescripton_0"));
            // The memory-page description key comes with four visualisation entries.
            Assert.Equal(4, facade.GetPropertyVisualisation("DeviceMemoryPageDescripton_0").Count);
        }

        [Fact]
        public void StartMeasurementGivesTheSingleDeviceItsApplicationID()
        {
            var host = new Host();
            Device device = host.AddMember();
            host.Connect();
            // The platform's application parts supply the ID that StartMeasurement writes to the
            // member device: part ID 5 arrives as the unsigned value 5u.
            host.Platform.ApplicationParts.Add(new RealTimeApplicationPart("Model.x86", 5));
            host.Automation.LoadRealtimeApplicationControlled("/apps/Model.rta", true, true, ReducedCompatibilityBehavior.Disabled);
            // This plain load, coming after the controlled load, does not stop StartMeasurement
            // from passing the part ID on to the device.
            host.Automation.LoadRealtimeApplication("/apps/Model.rta");
            host.Automation.StartMeasurement();
            Assert.Equal(5u, device.GetProperty("ApplicationID"));

            // After the part is swapped for one with ID 6 and the application is reloaded and
            // started again, the device holds 6, so the value follows the part that is current at
            // that point.
            host.Platform.ApplicationParts[0] = new RealTimeApplicationPart("Model.x86", 6);
            host.Automation.LoadRealtimeApplicationControlled("/apps/Model.rta", true, true, ReducedCompatibilityBehavior.Disabled);
            host.Automation.StartMeasurement();
            Assert.Equal(6u, device.GetProperty("ApplicationID"));
        }

        [Fact]
        public void StartMeasurementGivesEachProcessorItsPartAndTellsTheDAQSystem()
        {
            // The IP address given to the Host is the address that the DAQ system receives for
            // every member.
            var host = new Host("127.0.0.6");
            // The ID metadata "11" and "12" becomes the first element of each member's DAQ tuple.
            Device first = host.AddMember("CN1.trc", "11");
            Device second = host.AddMember("CN2.trc", "12");
            // IsMultiSystem and the DAQ system are set before Connect, so they are in place when
            // the measurement starts.
            host.Adapter.IsMultiSystem = true;
            host.Adapter.DAQSystem = new DAQSystem();
            host.Connect();
            host.Platform.ApplicationParts.Add(new RealTimeApplicationPart("CN1.x86", 3));
            host.Platform.ApplicationParts.Add(new RealTimeApplicationPart("CN2.x86", 4));
            host.Automation.LoadRealtimeApplicationControlled("/apps/Rig.rta", true, true, ReducedCompatibilityBehavior.Disabled);
            host.Automation.LoadRealtimeApplication("/apps/Rig.rta");
            host.Automation.StartMeasurement();

            // CN1.trc ends up with CN1.x86's ID 3 and CN2.trc with CN2.x86's ID 4, and the DAQ
            // system is told (member ID, platform IP, part ID) for each member, in member order.
            Assert.Equal(3u, first.GetProperty("ApplicationID"));
            Assert.Equal(4u, second.GetProperty("ApplicationID"));
            Assert.Equal(new[] { Tuple.Create("11", "127.0.0.6", 3), Tuple.Create("12", "127.0.0.6", 4) }, host.Adapter.DAQSystem.Members);
        }

        [Fact]
        public void WithNoApplicationLoadedMeasurementIsLocked()
        {
            var host = new Host();
            host.AddMember();
            host.Connect();
            // With nothing loaded, StartMeasurement leaves the state Stopped; unlike the check
            // made right after Connect in the first test, both Can checks now return false.
            host.Automation.StartMeasurement();
            Assert.False(host.Automation.CanStartMeasurement());
            Assert.False(host.Automation.CanStartOnlineCalibration());
            Assert.Equal(MeasurementState.Stopped, host.Automation.MeasurementState);
        }

        [Fact]
        public void WithAnApplicationLoadedMeasurementRuns()
        {
            var host = new Host();
            host.AddMember();
            host.Connect();
            // After a controlled load, StartMeasurement moves the state to Running,
            // CanStopMeasurement is true, and StopMeasurement returns the state to Stopped.
            host.Automation.LoadRealtimeApplicationControlled("/apps/Model.rta", true, true, ReducedCompatibilityBehavior.Disabled);
            host.Automation.StartMeasurement();
            Assert.Equal(MeasurementState.Running, host.Automation.MeasurementState);
            Assert.True(host.Automation.CanStopMeasurement());
            host.Automation.StopMeasurement();
            Assert.Equal(MeasurementState.Stopped, host.Automation.MeasurementState);
        }

        [Fact]
        public void PowerOnOfTheAssignedPlatformIsCancelledOutsideCalibration()
        {
            var host = new Host().Connect();
            // A true return means the power-on is cancelled: this happens for PowerOn in the
            // Committed state naming the assigned platform "SCALEXIO_1" outside online
            // calibration, and it logs one error entry naming the platform.
            Assert.True(host.FeatureManager.RaiseTransactionStateChanging(TransactionType.PowerOn, TransactionState.Committed, "SCALEXIO_1"));
            Assert.Equal("Error 6/1 #1: SCALEXIO_1", Assert.Single(MessageLog.Entries));

            // Changing any one element (PowerOff, the Started state, another platform name, or no
            // name at all) lets the event pass and adds no log entry.
            Assert.False(host.FeatureManager.RaiseTransactionStateChanging(TransactionType.PowerOff, TransactionState.Committed, "SCALEXIO_1"));
            Assert.False(host.FeatureManager.RaiseTransactionStateChanging(TransactionType.PowerOn, TransactionState.Started, "SCALEXIO_1"));
            Assert.False(host.FeatureManager.RaiseTransactionStateChanging(TransactionType.PowerOn, TransactionState.Committed, "Other"));
            Assert.False(host.FeatureManager.RaiseTransactionStateChanging(TransactionType.PowerOn, TransactionState.Committed));

            // Once online calibration has started, the same PowerOn event is no longer vetoed, and
            // the log still holds only the first entry.
            host.Automation.StartOnlineCalibration();
            Assert.False(host.FeatureManager.RaiseTransactionStateChanging(TransactionType.PowerOn, TransactionState.Committed, "SCALEXIO_1"));
            Assert.Single(MessageLog.Entries);
        }

        [Fact]
        public void PowerOnIsLeftAloneWhileDisconnectedAndAfterDispose()
        {
            var host = new Host();
            // The veto is not raised before Connect or after the connected adapter is disposed,
            // and neither case writes to the log.
            Assert.False(host.FeatureManager.RaiseTransactionStateChanging(TransactionType.PowerOn, TransactionState.Committed, "SCALEXIO_1"));
            host.Connect().Adapter.Dispose();
            Assert.False(host.FeatureManager.RaiseTransactionStateChanging(TransactionType.PowerOn, TransactionState.Committed, "SCALEXIO_1"));
            Assert.Empty(MessageLog.Entries);
        }
    }
}
