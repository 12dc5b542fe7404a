// Stand-in for the host's property-grid attributes, resource strings, UI type editors and network-client helpers
// (torneTec.Visualization.PropertyGrid, torneTec.PlatformObjects.*, torneTec.PlatformManagement.Foundation.Utils).
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;

namespace torneTec.Visualization.PropertyGrid
{
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableCategoryAttribute : Attribute
    {
        public LocalizableCategoryAttribute(string resourceId, string resourceClass, string assembly, int order) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDisplayNameAttribute : Attribute
    {
        public LocalizableDisplayNameAttribute(string resourceId, string resourceClass, string assembly) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDescriptionAttribute : Attribute
    {
        public LocalizableDescriptionAttribute(string resourceId, string resourceClass, string assembly) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class HelpIDAttribute : Attribute
    {
        public HelpIDAttribute(int helpId) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SortOrderAttribute : Attribute
    {
        public SortOrderAttribute(int order) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DependencyInvokeBindingAttribute : Attribute
    {
        public DependencyInvokeBindingAttribute(string propertyName, bool value) { }
    }
}

namespace torneTec.PlatformObjects.Common.Resources
{
    public static class CommonResources
    {
        public const string IDS_ACCESS_NOTPOSSIBLE_IF_DISCONNECTED = "Access is not possible while the platform is disconnected.";
        public const string IDS_EXCEPT_PROP_NOT_READABLE_WHILE_DISCONNECTED = "The property cannot be read while the platform is disconnected.";
        public const string IDS_EXCEPT_PROP_NOT_WRITABLE_WHILE_CONNECTED = "The property cannot be written while the platform is connected.";
    }
}

namespace torneTec.PlatformObjects.RDV.Resources
{
    public static class RDVResources
    {
        public const string IDS_DEFAULT_VALUE = "---";
        public const string IDS_DISPLAY_NAME_ASSIGNMENT_MODE = "Assignment mode";
        public const string IDS_DISPLAY_NAME_ALIAS_NAME = "Alias name";
        public const string IDS_DISPLAY_NAME_IPADDRESS = "IP address";
        public const string IDS_DISPLAY_NAME_ASSIGNMENT_BOARDNAME = "Board name";
        public const string IDS_DISPLAY_NAME_ASSIGNMENT_MACADDRESS = "MAC address";
    }
}

namespace torneTec.PlatformObjects.UITypeEditors
{
    public class RestrictedEnumUITypeEditor : UITypeEditor { }
    public class RecentNetworkClientsTypeEditor : UITypeEditor { }
}

namespace torneTec.PlatformManagement.Foundation.Utils
{
    public static class NetworkClientsHelper
    {
        /// <summary>True for a dotted IPv4 address; the address comes back trimmed.</summary>
        public static bool IsValidIpAddress(ref string ipAddress)
        {
            string[] parts = (ipAddress ?? "").Trim().Split('.');
            if (parts.Length != 4) return false;
            foreach (string part in parts)
            {
                if (part.Length == 0 || part.Length > 3 || !part.All(char.IsDigit) || int.Parse(part) > 255) return false;
            }
            ipAddress = ipAddress.Trim();
            return true;
        }
    }

    /// <summary>The host's per-user list of recent network clients per entry name, kept in memory.</summary>
    public static class RecentNetworkClientsUCDHelper
    {
        private static readonly Dictionary<string, List<string>> entries = new Dictionary<string, List<string>>();

        public static void AddToRecentNetworkClientsInUCD(string client, string entryName)
        {
            if (string.IsNullOrEmpty(client)) return;
            List<string> clients = ReadRecentNetworkClientsFromUCD(entryName);
            clients.Remove(client);
            clients.Insert(0, client);
            WriteRecentNetworkClientsToUCD(clients, entryName);
        }

        public static List<string> ReadRecentNetworkClientsFromUCD(string entryName) =>
            entries.TryGetValue(entryName, out List<string> clients) ? new List<string>(clients) : new List<string>();

        public static void WriteRecentNetworkClientsToUCD(List<string> clients, string entryName) => entries[entryName] = new List<string>(clients);
    }
}
