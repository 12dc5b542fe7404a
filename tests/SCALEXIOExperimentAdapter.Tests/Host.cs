// The host's part, as the example does it: the stand-in host with one SCALEXIO platform and the real adapter.
using System.Collections.Generic;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MessageHandler;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.PlatformObjects;
using torneTec.SCALEXIOExperimentAdapter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SCALEXIO.Tests
{
    /// <summary>
    /// Each Host builds its own FeatureManager, platform and adapter and clears the static
    /// MessageLog; because that log is shared, the assembly attribute above turns off parallel test
    /// runs.
    /// </summary>
    internal sealed class Host
    {
        /// <summary>
        /// SettingsTests assigns this MAC address to the platform before connecting in MacAddress
        /// mode.
        /// </summary>
        public const string Mac = "00-0C-29-3A-4B-5C";
        public readonly FeatureManager FeatureManager = new FeatureManager();
        public readonly SCALEXIOPlatform Platform;
        public readonly SCALEXIOExperimentAdapter Adapter = new SCALEXIOExperimentAdapter();

        public Host(string ipAddress = "127.0.0.1")
        {
            MessageLog.Entries.Clear();
            // "SCALEXIO_1" is the name that the power-on veto tests match, and the platform is
            // registered with the FeatureManager before Adapter.Create receives it.
            Platform = new SCALEXIOPlatform("SCALEXIO_1", ipAddress, Mac, 7);
            FeatureManager.RegisterPlatform(Platform);
            Adapter.Create(FeatureManager, null);
        }

        public IPmSCALEXIOPlatform Automation => Adapter;
        /// <summary>
        /// Assignment and Settings cast the adapter's internal objects to their concrete types to
        /// reach the property-grid members that the automation interfaces do not expose.
        /// </summary>
        public SCALEXIOAssignmentFacade Assignment => (SCALEXIOAssignmentFacade)Adapter.AssignmentInternal;
        public SCALEXIOGeneralSettings Settings => (SCALEXIOGeneralSettings)Adapter.GeneralSettingsInternal;

        /// <summary>
        /// The "ID" metadata is what the DAQ system later receives as the member's ID, and the name
        /// is what the multi-processor tests pair with an application part.
        /// </summary>
        public Device AddMember(string name = "Model.trc", string id = "1", string type = "DSRTPC")
        {
            var device = new Device();
            var meta = new Dictionary<string, object> { { "ID", id } };
            Adapter.AddMember(new VariableDescription(name, type, meta), device);
            return device;
        }

        public Host Connect()
        {
            // NetClient is set to the platform's IP address before connecting, so the default
            // Client mode can reach this platform; returning this allows chained calls.
            Automation.Assignment.NetClient = Platform.IPAddress;
            Automation.Connect();
            return this;
        }
    }
}
