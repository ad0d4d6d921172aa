using System;

namespace Galmeria.Cosmos
{
    public delegate void ProgressDelegate(int Progress);

    public delegate void WriteStatusDelegateType(string Message);

    /// <summary>
    /// Validation and programming take a package path and return a bool, and ErrorMessage gives the
    /// text behind a failure. Progress, success and failure arrive as events, and
    /// QueryDeviceIntegrity replies only through ReportDeviceIntegrity, since it returns void.
    /// </summary>
    public interface IFirmwareUpgrade
    {
        event EventHandler<FirmwareProgressEventArgs> ProgressChanged;
        event EventHandler UploadSucceeded;
        event EventHandler<UpgradeFailedEventArgs> UploadFailed;
        bool ProgramFirmware(string sPackagePath);
        bool ValidateFirmware(string sPackagePath);
        void QueryDeviceIntegrity();
        event EventHandler<EventArgs<DeviceIntegrity>> ReportDeviceIntegrity;
        string ErrorMessage();
        void ReconnectNotification();
    }
}
