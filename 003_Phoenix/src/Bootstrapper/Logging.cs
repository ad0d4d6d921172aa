/*
 * Declares the installer's exit codes and two logging contracts: ILogging with one method per
 * verbosity, and ILog taking a LogLevel from the bootstrapper API.
 */
using WixToolset.BootstrapperApplicationApi;

namespace Phoenix.Bootstrapper
{
    /// <summary>
    /// Success is zero and every failure code is a distinct negative number, so a caller can spot
    /// failure by sign alone.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,
        General = -1,
        UpgradeDisallowed = -2,
        OtherInstanceRunning = -3,
        PrerequisiteNotSatisfied = -4,
        NewerVersionDetected = -5,
        RestartRequested = -6,
        NotEnoughDiskspace = -7,
        Cancelled = -8,
        IllegalCustomerCode = -9,
        InstallConditionFailed = -10,
        UpgradeBlocked = -11,
        IllegalLayoutPath = -12,
        UnknownCustomer = -13
    }

    public interface ILogging
    {
        void LogStandard(string message);
        void LogVerbose(string message);
        void LogDebug(string message);
        void LogError(string message);
    }

    public interface ILog
    {
        void Log(LogLevel level, string message);
    }
}
