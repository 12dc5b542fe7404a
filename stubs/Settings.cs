// Stand-in for the host's settings bases (torneTec.PlatformAdapterObjects.GeneralSettings and AssignmentFacade,
// torneTec.PlatformObjects.Common.AssignmentInfo), with the host's calls that save, load and read a platform file.
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects.Common;
using torneTec.PlatformObjects.RDV.Resources;

namespace torneTec.PlatformObjects.Common
{
    public class AssignmentInfo
    {
        public InterfaceConnectionType ConnectionType { get; set; }
        public AssignmentMode Mode { get; set; }
        public PlatformType PlatformType { get; set; }
        public string AliasName { get; set; }
        public string NetClient { get; set; }
        public string BoardName { get; set; }
        public string MACAddress { get; set; }
    }
}

namespace torneTec.PlatformAdapterObjects
{
    public abstract class GeneralSettings : INotifyPropertyChanged
    {
        protected IsDisconnectedDelegate IsDisconnected;
        protected IsAutomatedDelegate IsAutomated;

        protected GeneralSettings(IsDisconnectedDelegate disconnected, IsAutomatedDelegate automated, ExtensionNGBase parent)
        {
            IsDisconnected = disconnected;
            IsAutomated = automated;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual OnlineCalibrationBehavior StartOnlineCalibrationBehavior { get; set; }

        public abstract GeneralSettings CreateCopyGeneralSettings();
        public abstract void RestoreGeneralSettingsFromCopy(GeneralSettings copyGeneralSettings);

        public virtual bool IsValidEnumValue(string propertyName, Type enumType, object enumValue) => Enum.IsDefined(enumType, enumValue);

        public bool SupportsStartOnlineCalibrationBehavior(OnlineCalibrationBehavior behavior) =>
            IsValidEnumValue(nameof(StartOnlineCalibrationBehavior), typeof(OnlineCalibrationBehavior), behavior);

        #region Host calls
        /// <summary>The host saves the settings with the experiment.</summary>
        public bool Save(object stream) => SerializeMemberGeneralSettings(stream);

        /// <summary>The host loads the settings with the experiment.</summary>
        public bool Load(object stream) => DeserializeMemberGeneralSettings(stream);

        /// <summary>The host hands each Name=Value entry of a platform file to the settings.</summary>
        public void ReadPlatformFile(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator > 0) DeserializePlatformGeneralSettings(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
            }
        }
        #endregion

        protected virtual bool SerializeMemberGeneralSettings(object stream) => true;
        protected virtual bool DeserializeMemberGeneralSettings(object stream) => true;
        protected virtual void DeserializePlatformGeneralSettings(string section, string sValue) { }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public abstract class AssignmentFacade<T> : INotifyPropertyChanged where T : AssignmentInfo, new()
    {
        protected T assignmentInfo = new T();
        protected IsDisconnectedDelegate IsDisconnected;
        protected IsAutomatedDelegate IsAutomated;
        protected bool netClientEditable, aliasNameEditable, boardNameEditable, macAddressEditable, connectionTypeEditable;

        protected AssignmentFacade(IsDisconnectedDelegate isDisconnected, IsAutomatedDelegate isAutomated, ExtensionNGBase parent)
        {
            IsDisconnected = isDisconnected;
            IsAutomated = isAutomated;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string BoardName { get => assignmentInfo.BoardName; set => assignmentInfo.BoardName = value; }
        public string MACAddress { get => assignmentInfo.MACAddress; set => assignmentInfo.MACAddress = value; }
        public string NetClient { get => assignmentInfo.NetClient; set => assignmentInfo.NetClient = value; }
        public string AliasName { get => assignmentInfo.AliasName; set => assignmentInfo.AliasName = value; }
        public AssignmentMode Mode { get => assignmentInfo.Mode; set => assignmentInfo.Mode = value; }

        [Browsable(false)] public bool NetClientEditable => netClientEditable;
        [Browsable(false)] public bool AliasNameEditable => aliasNameEditable;
        [Browsable(false)] public bool BoardNameEditable => boardNameEditable;
        [Browsable(false)] public bool MacAddressEditable => macAddressEditable;
        [Browsable(false)] public bool ConnectionTypeEditable => connectionTypeEditable;

        /// <summary>Base: nothing is editable.</summary>
        protected internal virtual void CalculateEditables()
        {
            netClientEditable = aliasNameEditable = boardNameEditable = macAddressEditable = connectionTypeEditable = false;
        }

        protected internal abstract bool CheckAssignmentInfos();

        public virtual bool IsValidEnumValue(string propertyName, Type enumType, object enumValue) => Enum.IsDefined(enumType, enumValue);

        public virtual bool SupportsAssignmentMode(AssignmentMode Mode) => IsValidEnumValue("ModeInternal", typeof(AssignmentMode), Mode);

        /// <summary>Six hex pairs separated by '-' or ':'; the default value "---" when allowed.</summary>
        protected bool IsValidMacAddress(string value, bool allowDefault) =>
            (allowDefault && value == RDVResources.IDS_DEFAULT_VALUE) || (value != null && Regex.IsMatch(value, "^[0-9A-Fa-f]{2}([-:][0-9A-Fa-f]{2}){5}\\z"));

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
