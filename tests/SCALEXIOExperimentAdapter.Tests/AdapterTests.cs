// Create, recognise variable descriptions, members, describe, connect and disconnect, and the information objects.
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.MessageHandler;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformAdapterObjects;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.PlatformObjects;
using torneTec.PlatformObjects.Common.Resources;
using Xunit;

namespace SCALEXIO.Tests
{
    public class AdapterTests
    {
        /// <summary>
        /// Each Host builds a fresh adapter around one stub platform and feature manager, so the
        /// tests share no state except the static MessageLog, which the error tests read as a
        /// whole.
        /// </summary>
        [Fact]
        public void CreateGivesTheSettingsAndInformationObjectsAndSubscribesUntilDisposed()
        {
            var host = new Host();
            IPmSCALEXIOPlatform platform = host.Automation;
            Assert.NotNull(platform.GeneralSettings);
            Assert.NotNull(platform.Assignment);
            Assert.NotNull(platform.ConnectionSettings);
            Assert.NotNull(platform.Identification);
            Assert.NotNull(platform.Software);
            Assert.NotNull(platform.BoardHardware);
            // The adapter subscribes once to the feature manager's TransactionStateChanging event;
            // the count comes from the event's invocation list, so a second subscription would
            // show as 2 and a missed unsubscribe on Dispose would leave 1.
            Assert.Equal(1, host.FeatureManager.TransactionStateSubscribers);
            host.Adapter.Dispose();
            Assert.Equal(0, host.FeatureManager.TransactionStateSubscribers);
        }

        [Fact]
        public void CheckVarDescTypeAcceptsOnlyDSRTPCAndDS2510Descriptions()
        {
            var host = new Host();
            // The device type name is matched without regard to case, so "ds2510" passes like
            // "DS2510".
            Assert.True(host.Adapter.CheckVarDescType(new VariableDescription("a.trc", "DSRTPC")));
            Assert.True(host.Adapter.CheckVarDescType(new VariableDescription("a.trc", "ds2510")));
            Assert.False(host.Adapter.CheckVarDescType(new VariableDescription("a.trc", "DS1006")));
            // A null device type gives a description with an empty DeviceInfos list, which must be
            // rejected rather than read past its end.
            Assert.False(host.Adapter.CheckVarDescType(new VariableDescription("a.trc", null)));
            // Anything that is not a host variable description, here a plain string, is rejected.
            Assert.False(host.Adapter.CheckVarDescType("a.trc"));

            // A member whose description has a rejected device type must not become the active
            // variable description, while the next member, added without a type argument, does.
            host.AddMember("a.trc", "1", "DS1006");
            Assert.Null(host.Automation.ActiveVariableDescription);
            host.AddMember("b.trc", "2");
            Assert.Equal("b.trc", host.Adapter.ActiveVariableDescriptionInternal);
        }

        [Fact]
        public void MembersTakeTheirIdentifierFromTheMetaInformationID()
        {
            var host = new Host();
            host.AddMember("CN1.trc", "42");
            // Added directly, without meta informations, the description has an empty
            // MetaInformations list, so this member has no ID entry.
            host.Adapter.AddMember(new VariableDescription("CN2.trc", "DSRTPC"), new torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.Device());
            IPmPlatforms members = host.Automation.Platforms;
            Assert.Equal(2, members.Count);
            var first = (PlatformBaseSubstitute)members.Item(0);
            Assert.Equal("42", first.Identifier);
            Assert.Equal(PlatformType.SCALEXIO, first.ProvidedPlatformType);
            // A member without an ID gets the empty string as its identifier, not null.
            Assert.Equal("", ((PlatformBaseSubstitute)members.Item(1)).Identifier);
        }

        [Fact]
        public void DescribesItselfAsSCALEXIOProcessingUnit()
        {
            var adapter = new Host().Adapter;
            Assert.True(adapter.HasInformation(ExtensionInformation.Description));
            Assert.Equal("SCALEXIO Processing Unit", adapter.GetInformation(ExtensionInformation.Description));
            Assert.True(adapter.HasInformation(ExtensionInformation.Name));
            Assert.Equal(adapter.Name, adapter.GetInformation(ExtensionInformation.Name));
            // The adapter itself reports ComAdapter2PlatformA, while each of its members reports
            // SCALEXIO as shown in the member test.
            Assert.Equal("SCALEXIO", adapter.TypeInternal);
            Assert.Equal(PlatformType.ComAdapter2PlatformA, adapter.ProvidedPlatformType);
        }

        [Fact]
        public void ConnectHandsTheRegisterAddressToEveryDeviceAndDisconnectTakesItBack()
        {
            var host = new Host("127.0.0.3");
            var first = host.AddMember("CN1.trc");
            var second = host.AddMember("CN2.trc");
            host.Connect();
            Assert.Equal(ConnectionState.Connected, host.Automation.ConnectionState);
            // Connecting sets each member device's RegisterIPAddress property to the platform's
            // register IP address.
            Assert.All(new[] { first, second }, d => Assert.Equal("127.0.0.3", d.GetProperty("RegisterIPAddress")));
            Assert.True(first.IsConnected && second.IsConnected);

            host.Automation.Disconnect();
            Assert.Equal(ConnectionState.Disconnected, host.Automation.ConnectionState);
            // Disconnecting resets the property to the empty string rather than null; a null here
            // means the property was never set, as in the empty-address test.
            Assert.All(new[] { first, second }, d => Assert.Equal("", d.GetProperty("RegisterIPAddress")));
            Assert.False(first.IsConnected || second.IsConnected);
            // No device reported an error code, so nothing may reach the message log during
            // connect or disconnect.
            Assert.Empty(MessageLog.Entries);
        }

        [Fact]
        public void ADeviceErrorGoesToTheMessageLog()
        {
            var host = new Host();
            host.AddMember().ErrorCode = 5;
            host.Connect();
            // A nonzero ErrorCode on any device yields exactly one log entry, and the entry text
            // carries the code 5.
            Assert.Equal("Error 6/0 #5: SCALEXIO", Assert.Single(MessageLog.Entries));
        }

        [Fact]
        public void AnEmptyRegisterAddressLeavesTheDevicesAlone()
        {
            var host = new Host("");
            var device = host.AddMember();
            // With an empty register address the platform is found through its MAC address
            // instead.
            host.Automation.Assignment.Mode = AssignmentMode.MacAddress;
            host.Automation.Assignment.MACAddress = Host.Mac;
            host.Automation.Connect();
            Assert.Equal(ConnectionState.Connected, host.Automation.ConnectionState);
            // The adapter still reaches Connected, but with no address to hand over it neither
            // sets RegisterIPAddress nor connects the device.
            Assert.Null(device.GetProperty("RegisterIPAddress"));
            Assert.False(device.IsConnected);
        }

        [Fact]
        public void WithoutAMatchingPlatformTheAdapterStaysDisconnected()
        {
            var host = new Host("127.0.0.1");
            var device = host.AddMember();
            host.Automation.Assignment.NetClient = "127.0.0.9";
            host.Automation.Connect();
            Assert.Equal(ConnectionState.Disconnected, host.Automation.ConnectionState);
            Assert.False(device.IsConnected);
        }

        [Fact]
        public void ConnectionSettingsComeFromTheAssignedPlatform()
        {
            var host = new Host("127.0.0.4");
            IPmSCALEXIOPlatformConnectionSettings settings = host.Automation.ConnectionSettings;
            // Before connecting, board name and IP address read as the empty string, but the
            // numeric Identifier has no such empty value and throws a COMException instead.
            Assert.Equal("", settings.BoardName);
            Assert.Equal("", settings.IPAddress);
            Assert.Throws<COMException>(() => settings.Identifier);
            host.Connect();
            Assert.Equal("SCALEXIO_1", settings.BoardName);
            Assert.Equal("127.0.0.4", settings.IPAddress);
            Assert.Equal(7, settings.Identifier);
            // The alias name is not taken from the platform and stays empty after connecting.
            Assert.Equal("", settings.AliasName);
        }

        [Fact]
        public void InformationComesFromThePlatformWhileConnected()
        {
            var host = new Host("127.0.0.5");
            SCALEXIOPlatform p = host.Platform;
            p.BoardType = "DS6001";
            p.FirmwareVersion = "5.1"; p.LastFirmwareUpdate = "2026-01-02"; p.FPGAVersion = "3.0"; p.LastFPGAUpdate = "2026-01-03";
            p.FPGACoreVersion = "1.4"; p.BIOSVersion = "B7"; p.ProductVersion = "2.0"; p.Frequency = 2.4; p.CPU = "Xeon";
            p.RAMSize = 8192; p.FlashDriveSize = 32;
            IPmSCALEXIOIdentificationInformation id = host.Automation.Identification;
            IPmSCALEXIOSoftwareInformation sw = host.Automation.Software;
            IPmSCALEXIOHardwareInformation hw = host.Automation.BoardHardware;

            // The platform's own automation object hands out the platform itself for these three
            // objects, whereas the adapter's objects refuse every read while disconnected, with
            // the message from CommonResources.
            var error = Assert.Throws<COMException>(() => id.BoardName);
            Assert.Equal(CommonResources.IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED, error.Message);
            Assert.Throws<COMException>(() => sw.FirmwareVersion);
            Assert.Throws<COMException>(() => hw.CPU);

            host.Connect();
            // After connecting, each value is read from the stub platform's fields set above;
            // identifier 7 and board name SCALEXIO_1 come from the platform the Host registered.
            Assert.Equal(new object[] { "DS6001", 7, "SCALEXIO_1", "127.0.0.5", Host.Mac }, new object[] { id.BoardType, id.Identifier, id.BoardName, id.IPAddress, id.MACAddress });
            Assert.Equal(new[] { "5.1", "2026-01-02", "3.0", "2026-01-03", "1.4", "B7" },
                new[] { sw.FirmwareVersion, sw.LastFirmwareUpdate, sw.FPGAVersion, sw.LastFPGAUpdate, sw.FPGACoreVersion, sw.BIOSVersion });
            Assert.Equal(new object[] { "2.0", 2.4, "Xeon", 8192, 32 }, new object[] { hw.ProductVersion, hw.Frequency, hw.CPU, hw.RAMSize, hw.FlashDriveSize });
        }

        [Fact]
        public void TheAssignedPlatformIsTheProcessorBoardsSoftwareFacade()
        {
            var host = new Host();
            // No platform is assigned until a connect has found one.
            Assert.Null(host.Adapter.AssignedPlatformInternal);
            host.Connect();
            // The stub platform's constructor adds exactly one node, ProcessorBoard, so Single
            // succeeds, and its software facade is what the adapter must return as the assigned
            // platform.
            object facade = host.Platform.HardwareNodes.Single().GetPropertyFacade(PropertyFacadeType.Software);
            Assert.Same(facade, host.Adapter.AssignedPlatforms);
            Assert.Same(facade, host.Adapter.AssignedPlatformInternal);
            host.Platform.HardwareNodes.Clear();
            // With the hardware tree emptied, AssignedPlatforms gives null, so it is searched
            // again at each read rather than kept from the connect.
            Assert.Null(host.Adapter.AssignedPlatforms);
            // An adapter created without a host has no assignment object.
            Assert.Null(new torneTec.SCALEXIOExperimentAdapter.SCALEXIOExperimentAdapter().AssignmentInternal);
        }

        [Fact]
        public void AutomationPassesTheBaseValuesAndCalls()
        {
            var host = new Host();
            host.AddMember("Model.trc");
            host.Adapter.Name = "Rig 1";
            IPmSCALEXIOPlatform platform = host.Automation;
            // Name, DisplayName and UniqueName all follow the adapter's Name after it is changed.
            Assert.Equal(new[] { "Rig 1", "Rig 1", "Rig 1" }, new[] { platform.Name, platform.DisplayName, platform.UniqueName });
            Assert.True(platform.IsAssignable);
            Assert.Equal(host.Adapter.Capabilities, platform.Capabilities);
            Assert.Equal(PlatformType.ComAdapter2PlatformA, platform.Type);
            Assert.Equal(PlatformProposedCalibrationState.Undefined, platform.ProposedCalibrationState);
            Assert.Null(platform.IOPlatforms);
            // VariableDescriptions comes back as an object array; with one member it holds exactly
            // the active description, the same instance.
            Assert.Same(platform.ActiveVariableDescription, Assert.Single((object[])platform.VariableDescriptions));

            // Online calibration cannot start while disconnected.
            Assert.False(platform.CanStartOnlineCalibration());
            host.Connect();
            Assert.True(platform.CanStartOnlineCalibration());
            platform.StartOnlineCalibration();
            Assert.Equal(PlatformCalibrationState.Calibration, platform.CalibrationState);
            Assert.True(platform.CanStopOnlineCalibration());
            platform.StopOnlineCalibration();
            // Stopping online calibration returns the state to Undefined, not to a separate
            // stopped state.
            Assert.Equal(PlatformCalibrationState.Undefined, platform.CalibrationState);

            Assert.True(platform.CanStartMeasurement());
            // After connecting, a measurement can start, but since none is running it cannot be
            // stopped.
            Assert.False(platform.CanStopMeasurement());
        }
    }
}
