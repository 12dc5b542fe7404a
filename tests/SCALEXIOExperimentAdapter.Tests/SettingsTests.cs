// General settings and assignment settings, through IPmSCALEXIOPlatform and through the properties the property grid uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using torneTec.Common.Serialization;
using torneTec.PlatformManagement.Automation;
using torneTec.SCALEXIOExperimentAdapter;
using Xunit;

namespace SCALEXIO.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// This AppDomain data key acts as the configuration lock: an array holding false and a
        /// reason locks it, and null releases it.
        /// </summary>
        private const string ConfigurationAllowed = "torneTec.PlatformManagement.Automation.ConfigurationAllowed";

        /// <summary>
        /// Runs the action while the lock is set and expects an InvalidOperationException carrying
        /// the reason text; the finally block clears the key even if the assertion fails, so the
        /// lock cannot leak into later tests.
        /// </summary>
        private static void WhileConfigurationLocked(Action action)
        {
            AppDomain.CurrentDomain.SetData(ConfigurationAllowed, new object[] { false, "Locked by the test" });
            try
            {
                Assert.Equal("Locked by the test", Assert.Throws<InvalidOperationException>(action).Message);
            }
            finally
            {
                AppDomain.CurrentDomain.SetData(ConfigurationAllowed, null);
            }
        }

        [Fact]
        public void StartAfterLoadingChangesWhileDisconnectedAndMarksThePlatformDirty()
        {
            var host = new Host();
            var changed = new List<string>();
            // PropertyChanged is observed on the concrete settings object, even though the change
            // below is made through the automation interface.
            host.Settings.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            IPmSCALEXIOGeneralSettings settings = host.Automation.GeneralSettings;
            Assert.True(settings.StartRealtimeApplicationAfterLoading);
            // While disconnected, the automation setter changes the value, marks the platform
            // dirty, and raises exactly one PropertyChanged with the property's name.
            settings.StartRealtimeApplicationAfterLoading = false;
            Assert.False(settings.StartRealtimeApplicationAfterLoading);
            Assert.True(host.Adapter.IsPlatformDirty);
            Assert.Equal(new[] { "StartRealtimeApplicationAfterLoading" }, changed);

            // The dirty flag is reset first, so the assertion below shows that the property-grid
            // setter marks the platform dirty as well.
            host.Adapter.IsPlatformDirty = false;
            host.Settings.EnforceStartingRealtimeApplication = false;
            Assert.False(host.Settings.EnforceStartingRealtimeApplication);
            Assert.True(host.Adapter.IsPlatformDirty);
            Assert.True(host.Settings.GeneralSettingsModeEditable);
        }

        [Fact]
        public void StartFlagsAreFixedWhileConnected()
        {
            var host = new Host().Connect();
            // While connected, the automation setter throws a COMException with the not-writable
            // text, whereas the property-grid setters below silently keep both flags true and
            // leave the platform clean.
            var error = Assert.Throws<COMException>(() => host.Automation.GeneralSettings.StartRealtimeApplicationAfterLoading = false);
            Assert.Equal(torneTec.PlatformObjects.Common.Resources.CommonResources.IDS_EXCEPT_PROP_NOT_WRITABLE_WHILE_CONNECTED, error.Message);
            host.Settings.StartRealtimeApplicationAfterLoading = false;
            host.Settings.EnforceStartingRealtimeApplication = false;
            Assert.True(host.Settings.StartRealtimeApplicationAfterLoading && host.Settings.EnforceStartingRealtimeApplication);
            Assert.False(host.Settings.GeneralSettingsModeEditable);
            Assert.False(host.Adapter.IsPlatformDirty);
        }

        [Fact]
        public void GeneralSettingsHonourTheConfigurationLock()
        {
            // Under the lock, both settings setters throw, and the start flag keeps its default
            // value of true.
            IPmSCALEXIOGeneralSettings settings = new Host().Automation.GeneralSettings;
            WhileConfigurationLocked(() => settings.StartRealtimeApplicationAfterLoading = false);
            WhileConfigurationLocked(() => settings.StartOnlineCalibrationBehavior = OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorErrorMessage);
            Assert.True(settings.StartRealtimeApplicationAfterLoading);
        }

        [Fact]
        public void OnlyTheFiveOnlineCalibrationBehavioursAreSupported()
        {
            var host = new Host();
            IPmSCALEXIOGeneralSettings settings = host.Automation.GeneralSettings;
            // Every defined OnlineCalibrationBehavior value is supported and the undefined value
            // 99 is not.
            foreach (OnlineCalibrationBehavior behavior in Enum.GetValues(typeof(OnlineCalibrationBehavior)))
            {
                Assert.True(settings.SupportsStartOnlineCalibrationBehavior(behavior));
            }
            Assert.False(settings.SupportsStartOnlineCalibrationBehavior((OnlineCalibrationBehavior)99));
            // IsValidEnumValue accepts a defined AssignmentMode and rejects 99 even though the
            // property name passed is unrelated, so only the value is checked.
            Assert.True(host.Settings.IsValidEnumValue("Other", typeof(AssignmentMode), AssignmentMode.SerialNumber));
            Assert.False(host.Settings.IsValidEnumValue("Other", typeof(AssignmentMode), 99));
            settings.StartOnlineCalibrationBehavior = OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorIgnoreFlashPage;
            Assert.Equal(OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorIgnoreFlashPage, host.Settings.StartOnlineCalibrationBehavior);
        }

        [Fact]
        public void ACopyCarriesTheSettingsAndRestoresThem()
        {
            SCALEXIOGeneralSettings settings = new Host().Settings;
            settings.EnforceStartingRealtimeApplication = false;
            settings.StartOnlineCalibrationBehavior = OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorAskUserForAction;
            // The copy equals the source; after three values change they differ, and restoring
            // brings back every value, including the two flags as they were at copy time.
            var copy = settings.CreateCopyGeneralSettings();
            Assert.True(settings.Equals(copy));

            settings.StartRealtimeApplicationAfterLoading = false;
            settings.EnforceStartingRealtimeApplication = true;
            settings.StartOnlineCalibrationBehavior = OnlineCalibrationBehavior.dsOnlineCalibrationBehaviorPreserveRAMPage;
            Assert.False(settings.Equals(copy));

            settings.RestoreGeneralSettingsFromCopy(copy);
            Assert.True(settings.Equals(copy));
            Assert.True(settings.StartRealtimeApplicationAfterLoading);
            Assert.False(settings.EnforceStartingRealtimeApplication);
        }

        [Fact]
        public void TheFlagsAreSavedAndLoadedWithTheExperiment()
        {
            var stream = new SerializeStream();
            var saved = new Host().Settings;
            saved.StartRealtimeApplicationAfterLoading = false;
            // Save writes each flag as the string "0" or "1" under the keys StartRTA and
            // EnforceStartingRTA.
            Assert.True(saved.Save(stream));
            Assert.Equal("0", stream.Values["StartRTA"]);
            Assert.Equal("1", stream.Values["EnforceStartingRTA"]);

            // Editing the stream before Load shows that Load takes its values from the stream:
            // both flags come back false.
            stream.Values["EnforceStartingRTA"] = "0";
            var loaded = new Host().Settings;
            Assert.True(loaded.Load(stream));
            Assert.False(loaded.StartRealtimeApplicationAfterLoading);
            Assert.False(loaded.EnforceStartingRealtimeApplication);
        }

        [Fact]
        public void ALoadedValueThatIsNoNumberEndsTheLoad()
        {
            var stream = new SerializeStream();
            // A non-numeric StartRTA value makes Load return false and leaves both flags at their
            // default true; the valid "0" for EnforceStartingRTA is not applied either.
            stream.Values["StartRTA"] = "yes";
            stream.Values["EnforceStartingRTA"] = "0";
            var settings = new Host().Settings;
            Assert.False(settings.Load(stream));
            Assert.True(settings.StartRealtimeApplicationAfterLoading);
            Assert.True(settings.EnforceStartingRealtimeApplication);
        }

        [Fact]
        public void APlatformFileSetsTheFlags()
        {
            // The temporary file is deleted in the finally block even if an assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                var settings = new Host().Settings;
                // The platform file uses its own key names, which differ from the stream keys: "0"
                // turns the start flag off, "abc" leaves the enforce flag unchanged, and the
                // unknown key raises no error.
                File.WriteAllLines(file, new[] { "StartingApplicationAfterLoad=0", "EnforceStartingRealtimeApplication=abc", "Other=1" });
                settings.ReadPlatformFile(file);
                Assert.False(settings.StartRealtimeApplicationAfterLoading);
                Assert.True(settings.EnforceStartingRealtimeApplication);

                // "2" turns the start flag back on, so a true value does not have to be exactly 1.
                File.WriteAllLines(file, new[] { "StartingApplicationAfterLoad=2", "EnforceStartingRealtimeApplication=0" });
                settings.ReadPlatformFile(file);
                Assert.True(settings.StartRealtimeApplicationAfterLoading);
                Assert.False(settings.EnforceStartingRealtimeApplication);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TheAssignmentStartsInClientModeWithDefaultValues()
        {
            var host = new Host();
            // A new assignment starts in Client mode with a Direct connection and shows "---" in
            // all four text fields; in this mode the net client and both names are editable, but
            // the MAC address is not.
            SCALEXIOAssignmentFacade assignment = host.Assignment;
            Assert.Equal(AssignmentMode.Client, host.Automation.Assignment.Mode);
            Assert.Equal(torneTec.InterfaceDefinitions.PlatformManagement.InterfaceConnectionType.Direct, assignment.ConnectionTypeInternal);
            Assert.Equal(new[] { "---", "---", "---", "---" },
                new[] { assignment.IPAddressInternal, assignment.MACAddressInternal, assignment.BoardNameInternal, assignment.AliasNameInternal });
            Assert.True(assignment.NetClientEditable && assignment.AliasNameEditable && assignment.BoardNameEditable);
            Assert.False(assignment.MacAddressEditable);
        }

        [Fact]
        public void AValidIpAddressIsTakenAndRemembered()
        {
            var host = new Host();
            SCALEXIOAssignmentFacade assignment = host.Assignment;
            // A valid IP address becomes the automation NetClient, marks the platform dirty, and
            // goes to the front of the recent-clients list.
            assignment.IPAddressInternal = "127.0.0.21";
            Assert.Equal("127.0.0.21", host.Automation.Assignment.NetClient);
            Assert.True(host.Adapter.IsPlatformDirty);
            Assert.Equal("127.0.0.21", assignment.RecentNetworkClients[0]);

            // An out-of-range octet and a non-address string are both ignored, keeping the
            // previous value; "---" clears NetClient to an empty string while the grid still shows
            // "---".
            assignment.IPAddressInternal = "300.1.2.3";
            assignment.IPAddressInternal = "abc";
            Assert.Equal("127.0.0.21", assignment.IPAddressInternal);
            assignment.IPAddressInternal = "---";
            Assert.Equal("", host.Automation.Assignment.NetClient);
            Assert.Equal("---", assignment.IPAddressInternal);

            // A fresh Host sees the list assigned here, so the recent clients outlive this adapter
            // instance.
            assignment.RecentNetworkClients = new List<string> { "127.0.0.22" };
            Assert.Equal(new[] { "127.0.0.22" }, new Host().Assignment.RecentNetworkClients);
        }

        [Fact]
        public void AValidMacAddressIsTaken()
        {
            var host = new Host();
            SCALEXIOAssignmentFacade assignment = host.Assignment;
            // A lower-case MAC address is stored exactly as given, a five-group address is
            // ignored, and "---" clears it to an empty string.
            assignment.MACAddressInternal = "00-0c-29-3a-4b-5d";
            Assert.Equal("00-0c-29-3a-4b-5d", host.Automation.Assignment.MACAddress);
            Assert.True(host.Adapter.IsPlatformDirty);
            assignment.MACAddressInternal = "00-0C-29-3A-4B";
            Assert.Equal("00-0c-29-3a-4b-5d", assignment.MACAddressInternal);
            assignment.MACAddressInternal = "---";
            Assert.Equal("", host.Automation.Assignment.MACAddress);
        }

        [Fact]
        public void BoardAndAliasNamesAreTakenAndMarkThePlatformDirty()
        {
            var host = new Host();
            // Both name setters mark the platform dirty; the flag is reset between them so that
            // the second one proves it independently.
            host.Assignment.BoardNameInternal = "Board";
            Assert.True(host.Adapter.IsPlatformDirty);
            host.Adapter.IsPlatformDirty = false;
            host.Assignment.AliasNameInternal = "Alias";
            Assert.True(host.Adapter.IsPlatformDirty);
            Assert.Equal(new[] { "Board", "Alias" }, new[] { host.Automation.Assignment.BoardName, host.Automation.Assignment.AliasName });
        }

        [Fact]
        public void TheModeDecidesWhatIsEditable()
        {
            var host = new Host();
            SCALEXIOAssignmentFacade assignment = host.Assignment;
            // In MacAddress mode, only the MAC address is editable and the mode itself stays
            // editable; after connecting with a valid MAC, none of these fields is editable.
            assignment.ModeInternal = AssignmentMode.MacAddress;
            Assert.True(host.Adapter.IsPlatformDirty);
            Assert.True(assignment.MacAddressEditable);
            Assert.False(assignment.NetClientEditable || assignment.AliasNameEditable || assignment.BoardNameEditable);
            Assert.True(assignment.AssignmentModeEditable);

            assignment.MACAddressInternal = Host.Mac;
            host.Automation.Connect();
            Assert.False(assignment.MacAddressEditable || assignment.NetClientEditable || assignment.AssignmentModeEditable);

            IPmSCALEXIOAssignment automation = host.Automation.Assignment;
            // The automation supports Client and MacAddress modes but not SerialNumber, even
            // though IsValidEnumValue still accepts SerialNumber as a defined value.
            Assert.True(automation.SupportsAssignmentMode(AssignmentMode.Client) && automation.SupportsAssignmentMode(AssignmentMode.MacAddress));
            Assert.False(automation.SupportsAssignmentMode(AssignmentMode.SerialNumber));
            Assert.True(assignment.IsValidEnumValue("ConnectionTypeInternal", typeof(AssignmentMode), AssignmentMode.SerialNumber));
        }

        [Fact]
        public void ConnectNeedsValidAssignmentInfos()
        {
            var host = new Host();
            // Connect leaves the platform Disconnected in three cases: MacAddress mode with no MAC
            // set, a five-part IP address, and SerialNumber mode even with a valid IP address.
            host.Automation.Assignment.Mode = AssignmentMode.MacAddress;
            host.Automation.Connect();
            Assert.Equal(ConnectionState.Disconnected, host.Automation.ConnectionState);

            host.Automation.Assignment.Mode = AssignmentMode.Client;
            host.Automation.Assignment.NetClient = "127.0.0.1.5";
            host.Automation.Connect();
            Assert.Equal(ConnectionState.Disconnected, host.Automation.ConnectionState);

            host.Automation.Assignment.Mode = AssignmentMode.SerialNumber;
            host.Automation.Assignment.NetClient = "127.0.0.1";
            host.Automation.Connect();
            Assert.Equal(ConnectionState.Disconnected, host.Automation.ConnectionState);
        }

        [Fact]
        public void TheAutomationSettersSetTheValuesAndHonourTheConfigurationLock()
        {
            IPmSCALEXIOAssignment assignment = new Host().Automation.Assignment;
            // The automation setters store each value exactly as given, including the mode.
            assignment.BoardName = "Board";
            assignment.AliasName = "Alias";
            assignment.MACAddress = Host.Mac;
            assignment.NetClient = "127.0.0.1";
            assignment.Mode = AssignmentMode.MacAddress;
            Assert.Equal(new object[] { "Board", "Alias", Host.Mac, "127.0.0.1", AssignmentMode.MacAddress },
                new object[] { assignment.BoardName, assignment.AliasName, assignment.MACAddress, assignment.NetClient, assignment.Mode });

            // Under the lock, every assignment setter throws with the reason text and the stored
            // value is kept.
            WhileConfigurationLocked(() => assignment.BoardName = "Other");
            WhileConfigurationLocked(() => assignment.AliasName = "Other");
            WhileConfigurationLocked(() => assignment.MACAddress = "Other");
            WhileConfigurationLocked(() => assignment.NetClient = "Other");
            WhileConfigurationLocked(() => assignment.Mode = AssignmentMode.Client);
            Assert.Equal("Board", assignment.BoardName);
        }
    }
}
