// Stand-in for the host's automation interfaces (torneTec.PlatformManagement.Automation): declarations only,
// with the members that the SCALEXIO experiment adapter implements or calls.
using System;

namespace torneTec.PlatformManagement.Automation
{
    public enum PlatformType { ComAdapter2PlatformA, SCALEXIO }
    public enum AssignmentMode { Client, MacAddress, SerialNumber }
    public enum ConnectionState { Disconnected, Connected }
    [Flags] public enum Capabilities { None = 0, Measurement = 1, Calibration = 2 }
    public enum PlatformCalibrationState { Undefined, Calibration }
    public enum PlatformProposedCalibrationState { Undefined, Calibration }
    public enum MeasurementState { Stopped, Running }
    public enum ReducedCompatibilityBehavior { Disabled, Enabled }
    public enum OnlineCalibrationBehavior
    {
        dsOnlineCalibrationBehaviorPreserveRAMPage,
        dsOnlineCalibrationBehaviorUseFlashPageAlways,
        dsOnlineCalibrationBehaviorIgnoreFlashPage,
        dsOnlineCalibrationBehaviorErrorMessage,
        dsOnlineCalibrationBehaviorAskUserForAction
    }

    public interface IPmPlatforms
    {
        int Count { get; }
        object Item(int index);
    }

    public interface IPmIOPlatforms { }

    public interface IPmControllableRealTimeApplication
    {
        string Name { get; }
    }

    public interface IPmSCALEXIOAssignment
    {
        string BoardName { get; set; }
        string MACAddress { get; set; }
        string NetClient { get; set; }
        string AliasName { get; set; }
        AssignmentMode Mode { get; set; }
        bool SupportsAssignmentMode(AssignmentMode Mode);
    }

    public interface IPmSCALEXIOGeneralSettings
    {
        bool StartRealtimeApplicationAfterLoading { get; set; }
        OnlineCalibrationBehavior StartOnlineCalibrationBehavior { get; set; }
        bool SupportsStartOnlineCalibrationBehavior(OnlineCalibrationBehavior behavior);
    }

    public interface IPmSCALEXIOPlatformConnectionSettings
    {
        string BoardName { get; }
        string IPAddress { get; }
        string AliasName { get; }
        int Identifier { get; }
    }

    public interface IPmSCALEXIOIdentificationInformation
    {
        string BoardType { get; }
        int Identifier { get; }
        string BoardName { get; }
        string IPAddress { get; }
        string MACAddress { get; }
    }

    public interface IPmSCALEXIOSoftwareInformation
    {
        string FirmwareVersion { get; }
        string LastFirmwareUpdate { get; }
        string FPGAVersion { get; }
        string LastFPGAUpdate { get; }
        string FPGACoreVersion { get; }
        string BIOSVersion { get; }
    }

    public interface IPmSCALEXIOHardwareInformation
    {
        string ProductVersion { get; }
        double Frequency { get; }
        string CPU { get; }
        int RAMSize { get; }
        int FlashDriveSize { get; }
    }

    public interface IPmSCALEXIOPlatform
    {
        IPmSCALEXIOPlatformConnectionSettings ConnectionSettings { get; }
        IPmSCALEXIOIdentificationInformation Identification { get; }
        IPmSCALEXIOSoftwareInformation Software { get; }
        IPmSCALEXIOHardwareInformation BoardHardware { get; }
        IPmSCALEXIOGeneralSettings GeneralSettings { get; }
        IPmSCALEXIOAssignment Assignment { get; }
        IPmPlatforms Platforms { get; }
        IPmControllableRealTimeApplication RealTimeApplication { get; }
        string Name { get; }
        string DisplayName { get; }
        string UniqueName { get; }
        bool IsAssignable { get; }
        ConnectionState ConnectionState { get; }
        Capabilities Capabilities { get; }
        PlatformType Type { get; }
        PlatformCalibrationState CalibrationState { get; }
        PlatformProposedCalibrationState ProposedCalibrationState { get; }
        IPmIOPlatforms IOPlatforms { get; }
        MeasurementState MeasurementState { get; }
        object VariableDescriptions { get; }
        object ActiveVariableDescription { get; }
        bool CanStartMeasurement();
        bool CanStopMeasurement();
        void StartMeasurement();
        void StopMeasurement();
        bool CanStartOnlineCalibration();
        bool CanStopOnlineCalibration();
        void StartOnlineCalibration();
        void StopOnlineCalibration();
        void Connect();
        void Disconnect();
        void LoadRealtimeApplication(string ApplicationFullPath);
        void LoadRealtimeApplicationControlled(string ApplicationFullPath, bool StopCurrentlyRunningApplication, bool StartAfterLoading, ReducedCompatibilityBehavior ReducedCompatibilityBehavior);
    }
}
