// Stand-in for the SCALEXIO COM device driver (torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib): the device
// interfaces the adapter calls, and a device that keeps its properties and connection state.
using System;
using System.Collections.Generic;

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    public interface _Device
    {
        object FeatureManager { get; set; }
        string DeviceName { get; set; }
        void Create();
        void PreInit();
        void Initialize();
        int DetectDevice(ref object deviceFound, ref object falseDetect, ref object falseConfiguration, ref object noDAQCard);
        int ConnectDevice();
        int DisconnectDevice();
    }

    public interface IDeviceProperties
    {
        void SetProperty(string name, object value);
    }

    public interface IDeviceProperties2 : IDeviceProperties
    {
        int IsProperty(string name);
        void AddProperty(string name, object value);
    }

    public interface IDeviceControllableRealtimeApplication
    {
        int GetLoadedRealtimeApplications(out object rtApps);
        int LoadRealtimeApplication(string fullPath);
        int StartRealtimeApplication(object punkApplication);
        int StopRealtimeApplication(object punkApplication);
        int UnloadRealtimeApplication(object punkApplication);
    }

    /// <summary>The device stand-in: a property bag; 0 means no error.</summary>
    public class Device : _Device, IDeviceProperties2
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object FeatureManager { get; set; }
        public string DeviceName { get; set; }
        public bool IsConnected { get; private set; }
        /// <summary>The code the driver answers to connect and disconnect.</summary>
        public int ErrorCode { get; set; }

        public void Create() { }
        public void PreInit() { }
        public void Initialize() { }

        public int DetectDevice(ref object deviceFound, ref object falseDetect, ref object falseConfiguration, ref object noDAQCard)
        {
            deviceFound = !string.IsNullOrEmpty(GetProperty("RegisterIPAddress") as string);
            falseDetect = falseConfiguration = noDAQCard = false;
            return 0;
        }

        public int ConnectDevice()
        {
            IsConnected = true;
            return ErrorCode;
        }

        public int DisconnectDevice()
        {
            IsConnected = false;
            return ErrorCode;
        }

        public object GetProperty(string name) => properties.TryGetValue(name, out object value) ? value : null;
        public void SetProperty(string name, object value) => properties[name] = value;
        public int IsProperty(string name) => properties.ContainsKey(name) ? 1 : 0;
        public void AddProperty(string name, object value) => properties.Add(name, value);
    }
}
