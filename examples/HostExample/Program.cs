// The start: the host's part and no more. It creates the stand-in host with one SCALEXIO platform on the network,
// creates the real SCALEXIOExperimentAdapter and drives it through IPmSCALEXIOPlatform as an automation client would.
// Usage: mono HostExample.exe [platform IP address, default 127.0.0.1] [real-time application file]
using System;
using System.Collections.Generic;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MessageHandler;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.PlatformObjects;
using torneTec.SCALEXIOExperimentAdapter;

internal static class Program
{
    private static void Main(string[] args)
    {
        string ipAddress = args.Length > 0 ? args[0] : "127.0.0.1";
        string application = args.Length > 1 ? args[1] : "Application.rta";

        var featureManager = new FeatureManager();
        featureManager.RegisterPlatform(new SCALEXIOPlatform("SCALEXIO_1", ipAddress, "00-0C-29-3A-4B-5C", 1));

        var adapter = new SCALEXIOExperimentAdapter();
        adapter.Create(featureManager, null);
        IPmSCALEXIOPlatform platform = adapter;
        Console.WriteLine("Description: " + adapter.GetInformation(ExtensionInformation.Description));
        Console.WriteLine("Platform type: " + adapter.TypeInternal);

        var variableDescription = new VariableDescription("Model.trc", "DSRTPC", new Dictionary<string, object> { { "ID", "1" } });
        Console.WriteLine("Member added: " + adapter.AddMember(variableDescription, new Device()));

        platform.Assignment.NetClient = ipAddress;
        platform.Connect();
        Console.WriteLine("Connect " + ipAddress + ": " + platform.ConnectionState);

        platform.LoadRealtimeApplication(application);
        Console.WriteLine("Load " + application + ": IsMeasuringAllowed = " + adapter.IsMeasuringAllowed);

        platform.Disconnect();
        Console.WriteLine("Disconnect: " + platform.ConnectionState);

        foreach (string entry in MessageLog.Entries)
        {
            Console.WriteLine("Message log: " + entry);
        }
        adapter.Dispose();
    }
}
