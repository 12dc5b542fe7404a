// Stand-in for the host's platform-management interface definitions (torneTec.InterfaceDefinitions.PlatformManagement.*):
// declarations only, with the members that the adapter, the host stand-in and the platform stand-in use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    public static class PlatformManagementConstants
    {
        public const int s_PlatformManagement = 6;
    }

    public enum InterfaceConnectionType { Direct }
    public enum ExtensionInformation { Name, Description }
    public enum PlatformStates { Calibration, Measurement }
    public enum TransactionType { PowerOn, PowerOff }
    public enum TransactionState { Started, Committed }

    public class TransactionStateEventArgs : EventArgs
    {
        public TransactionStateEventArgs(TransactionType transaction, TransactionState newValue, string[] affectedPlatforms)
        {
            Transaction = transaction;
            NewValue = newValue;
            AffectedPlatforms = affectedPlatforms;
        }

        public TransactionType Transaction { get; }
        public TransactionState NewValue { get; }
        public string[] AffectedPlatforms { get; }
        public bool Cancel { get; set; }
    }

    public interface ITransactionStateEvents
    {
        event EventHandler<TransactionStateEventArgs> TransactionStateChanging;
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.Internal
{
    public interface IRecentNetworkClients
    {
        List<string> RecentNetworkClients { get; set; }
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces
{
    [Flags]
    public enum LoadOption
    {
        Default = 0,
        StartAfterLoading = 16,
        RunInCalibrationState = 32,
        RTProcessingUnitNotReset = 64,
        StopCurrentApplication = 128
    }

    public enum PlatformInformation { BoardName = 0, IPAddress = 2, Identifier = 3 }
    public enum PropertyFacadeType { Hardware, Software }
    public enum ApplicationState { Loaded, Running, Stopped, Unloaded }

    public interface IPlatform
    {
        string PoName { get; }
    }

    public class PlatformRegisterInfo
    {
        public string IPAddress { get; set; }
        public string MACAddress { get; set; }
    }

    public interface IPlatformRegister
    {
        PlatformRegisterInfo RegisterInfo { get; }
    }

    public interface IPlatformInformation
    {
        object GetPlatformInformation(PlatformInformation information);
    }

    public interface IPlatformFacade { }

    public interface IHardwareNode
    {
        string HardwareType { get; }
        object GetPropertyFacade(PropertyFacadeType type);
    }

    public interface IHardwareTree
    {
        IEnumerable<IHardwareNode> FindNodes(Func<IHardwareNode, bool> match);
    }

    public interface IRealTimeApplication
    {
        string Name { get; }
    }

    public interface IRealTimeApplications : IEnumerable
    {
        int Count { get; }
    }

    public interface IRealTimeApplicationPart
    {
        string Name { get; }
        uint ID { get; }
    }

    public interface IControllableRealTimeApplication : IRealTimeApplication
    {
        bool Start();
        bool Stop();
        bool Unload();
    }

    public interface IControllableRealTimeApplication2 : IControllableRealTimeApplication
    {
        IEnumerable<IRealTimeApplicationPart> ApplicationParts { get; }
    }

    public interface IRTApplicationSupportingPlatform
    {
        IRealTimeApplications RTApplications { get; }
        IRealTimeApplication LoadRTApplication(string path, LoadOption option);
    }
}
