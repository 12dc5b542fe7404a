// Stand-in for the host's platform objects (torneTec.PlatformManagement.PlatformObjects.*) and its feature manager
// (torneTec.PlatformManagement.Foundation): variable descriptions, messages, real-time applications, and the
// feature manager that the host hands to the adapter.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.LicenseSet;
using torneTec.Common.MessageHandler;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.PlatformObjects;

namespace torneTec.PlatformManagement.PlatformObjects
{
    /// <summary>The host's variable description: a name, a device type name and meta informations.</summary>
    public class VariableDescription : IVDVariableDescription, IVDVariableDescriptionInfo
    {
        public VariableDescription(string name, string deviceTypeName, IDictionary<string, object> metaInformations = null)
        {
            Name = name;
            var deviceInfos = new DeviceInfoList();
            if (deviceTypeName != null) deviceInfos.Add(new DeviceInfo { TypeName = deviceTypeName });
            DeviceInfos = deviceInfos;
            var metas = new MetaInformationList();
            foreach (var meta in metaInformations ?? new Dictionary<string, object>()) metas.Add(new MetaInformation { Name = meta.Key, Value = meta.Value });
            MetaInformations = metas;
        }

        public string Name { get; set; }
        public IVDVariableDescriptionInfo Information => this;
        public DeviceInfos DeviceInfos { get; }
        public MetaInformations MetaInformations { get; }

        private class MetaInformation : IVDMetaInformation
        {
            public string Name { get; set; }
            public object Value { get; set; }
        }

        private class MetaInformationList : List<IVDMetaInformation>, MetaInformations { }

        private class DeviceInfo : IVDDeviceInfo
        {
            public string TypeName { get; set; }
        }

        private class DeviceInfoList : List<IVDDeviceInfo>, DeviceInfos
        {
            public IVDDeviceInfo Item(int index) => this[index];
        }
    }

    public static class BasePlatformNG
    {
        public static BaseMessage NewMessageWithModuleName(BaseMessage message, string moduleName)
        {
            message.ModuleName = moduleName;
            return message;
        }
    }
}

namespace torneTec.PlatformManagement.PlatformObjects.Messages
{
    public class IDS_DISCONNECT_IMPOSSIBLE : BaseMessage
    {
        public IDS_DISCONNECT_IMPOSSIBLE(string platformName) : base(Severity.Error)
        {
            MainModuleNumber = PlatformManagementConstants.s_PlatformManagement;
            SubModuleNumber = 1;
            MessageCode = 1;
            AddParameter(platformName);
        }
    }
}

namespace torneTec.PlatformManagement.PlatformObjects.DownloadManager
{
    public class RealTimeApplicationPart : IRealTimeApplicationPart
    {
        public RealTimeApplicationPart(string name, uint id)
        {
            Name = name;
            ID = id;
        }

        public string Name { get; }
        public uint ID { get; }
    }

    /// <summary>A real-time application loaded on a platform.</summary>
    public class ControllableRealTimeApplication : IControllableRealTimeApplication2, IPmControllableRealTimeApplication
    {
        public ControllableRealTimeApplication(string name, IEnumerable<IRealTimeApplicationPart> parts)
        {
            Name = name;
            ApplicationParts = parts.ToList();
        }

        public string Name { get; }
        public ApplicationState State { get; private set; } = ApplicationState.Loaded;
        public IEnumerable<IRealTimeApplicationPart> ApplicationParts { get; }

        public bool Start() => Change(State == ApplicationState.Loaded || State == ApplicationState.Stopped, ApplicationState.Running);
        public bool Stop() => Change(State == ApplicationState.Running, ApplicationState.Stopped);
        public bool Unload() => Change(State == ApplicationState.Loaded || State == ApplicationState.Stopped, ApplicationState.Unloaded);

        private bool Change(bool allowed, ApplicationState newState)
        {
            if (allowed) State = newState;
            return allowed;
        }
    }
}

namespace torneTec.PlatformManagement.Foundation
{
    /// <summary>The host's feature manager: transaction events, services, and the SCALEXIO platforms on the network.</summary>
    public class FeatureManager : ITransactionStateEvents, IServiceProvider
    {
        public event EventHandler<TransactionStateEventArgs> TransactionStateChanging;

        public List<SCALEXIOPlatform> Platforms { get; } = new List<SCALEXIOPlatform>();
        public LicenseSetFactory LicenseService { get; } = new LicenseSetFactory();
        public int TransactionStateSubscribers => TransactionStateChanging?.GetInvocationList().Length ?? 0;

        public void RegisterPlatform(SCALEXIOPlatform platform) => Platforms.Add(platform);

        public object GetService(Type serviceType) => serviceType == typeof(ILicenseSetFactory) ? LicenseService : null;

        /// <summary>Raises TransactionStateChanging and tells whether a handler cancelled the transaction.</summary>
        public bool RaiseTransactionStateChanging(TransactionType transaction, TransactionState newValue, params string[] affectedPlatforms)
        {
            var args = new TransactionStateEventArgs(transaction, newValue, affectedPlatforms);
            TransactionStateChanging?.Invoke(this, args);
            return args.Cancel;
        }
    }
}
