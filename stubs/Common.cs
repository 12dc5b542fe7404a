// Stand-in for the host's common library (torneTec.Common.*, torneTec.DAQServices): the helpers, value types and
// small host objects that the SCALEXIO experiment adapter uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace torneTec.Common
{
    public delegate void ObjectChangedEventHandler(object sender, EventArgs e);

    public interface INotifyObjectChanged
    {
        event ObjectChangedEventHandler ObjectChanged;
    }

    /// <summary>Equal when every public readable property of T is equal.</summary>
    public class UniversalPropertyComparer<T> : IEqualityComparer<T> where T : class
    {
        public bool Equals(T x, T y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .All(p => object.Equals(p.GetValue(x), p.GetValue(y)));
        }

        public int GetHashCode(T obj) => typeof(T).GetHashCode();
    }
}

namespace torneTec.Common.Automation
{
    /// <summary>Runs automation calls; the stand-in host has one thread, so calls run on the caller's thread.</summary>
    public class STAInvoker
    {
        public delegate T STACallWrapper<T>();
        public delegate T STACallWrapper<T, T1>(T1 arg1);
        public delegate void STACallWrapperVoid();
        public delegate void STACallWrapperVoid<T1>(T1 arg1);
        public delegate void STACallWrapperVoid<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

        public bool InvokeRequired => false;
        public T Call<T>(STACallWrapper<T> call) => call();
        public T Call<T, T1>(STACallWrapper<T, T1> call, T1 arg1) => call(arg1);
        public void Call(STACallWrapperVoid call) => call();
        public void Call<T1>(STACallWrapperVoid<T1> call, T1 arg1) => call(arg1);
        public void Call<T1, T2, T3, T4>(STACallWrapperVoid<T1, T2, T3, T4> call, T1 arg1, T2 arg2, T3 arg3, T4 arg4) => call(arg1, arg2, arg3, arg4);
    }

    /// <summary>Marks the current thread as running an automation call while it lives.</summary>
    public sealed class AutomationFlag : IDisposable
    {
        [ThreadStatic] private static int depth;
        private readonly bool counted;

        public AutomationFlag(bool isAutomated)
        {
            counted = isAutomated;
            if (counted) depth++;
        }

        public static bool IsAutomated => depth > 0;

        public void Dispose()
        {
            if (counted) depth--;
        }
    }
}

namespace torneTec.Common.DataTypes
{
    public interface IUnknowns : System.Collections.IEnumerable
    {
        int Count { get; }
        void Add(object item);
    }
}

namespace torneTec.Common.ComBase
{
    public class Unknowns : List<object>, DataTypes.IUnknowns { }
    public class Strings : List<string> { }
}

namespace torneTec.Common.Serialization
{
    public interface IDSSerializeExt
    {
        void WriteData(string section, object value);
        void ReadData(ref string section, out object value);
    }

    /// <summary>The host's experiment stream: keeps each value's text.</summary>
    public class SerializeStream : IDSSerializeExt
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public void WriteData(string section, object value) => Values[section] = Convert.ToString(value);

        public void ReadData(ref string section, out object value)
        {
            Values.TryGetValue(section, out string text);
            value = text;
        }
    }
}

namespace torneTec.Common.MeasurementConfiguration
{
    public enum RasterCapabilities { Interval, Event }
}

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums
{
    public enum DeviceTypes { SCALEXIO = 240 }
}

namespace torneTec.DAQServices
{
    public enum ServiceType { ServiceDirect, ServiceViaMES }

    /// <summary>The host's DAQ system: records the members it is told about.</summary>
    public class DAQSystem
    {
        public List<Tuple<string, string, int>> Members { get; } = new List<Tuple<string, string, int>>();

        public void InitializeMember(string identifier, string ipAddress, int applicationId) => Members.Add(Tuple.Create(identifier, ipAddress, applicationId));
    }
}
