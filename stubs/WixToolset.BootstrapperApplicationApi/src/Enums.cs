// Stand-in for WixToolset.BootstrapperApplicationApi: the engine's enumerations.
namespace WixToolset.BootstrapperApplicationApi
{
    public enum LaunchAction { Unknown, Help, Layout, Uninstall, Cache, Install, Modify, Repair, UpdateReplace, UpdateReplaceEmbedded }

    public enum Display { Unknown, Embedded, None, Passive, Full }

    public enum ResumeType { None, Invalid, Interrupted, Reserved, Suspend, Arp }

    public enum LogLevel { None, Standard, Verbose, Debug, Error }

    public enum PackageState { Unknown, Obsolete, Absent, Present, Superseded }

    public enum RequestState { None, ForceAbsent, Absent, Cache, Present, ForcePresent, Repair }

    public enum ActionState { None, Uninstall, Install, Modify, Mend, Repair, MinorUpgrade }

    public enum PackageType { Unknown, Bundle, Exe, Msi, Msp, Msu }

    public enum CacheResolveOperation { None, Local, Download, Container, Retry }

    public enum RelationType { None, Detect, Upgrade, Addon, Patch, Dependent, Update, ChainPackage }

    public enum Result { Error = -1, None, Ok, Cancel, Abort, Retry, Ignore, Yes, No, Close, Help, TryAgain, Continue }

    public enum InstallMessage { FatalExit, Error = 0x01000000, Warning = 0x02000000, User = 0x03000000, Info = 0x04000000, FilesInUse = 0x05000000, ResolveSource = 0x06000000, OutOfDiskSpace = 0x07000000, ActionStart = 0x08000000, ActionData = 0x09000000, Progress = 0x0a000000, CommonData = 0x0b000000, Initialize = 0x0c000000, Terminate = 0x0d000000, ShowDialog = 0x0e000000 }

    public enum ApplyRestart { None, RestartRequired, RestartInitiated }

    public enum BOOTSTRAPPER_SHUTDOWN_ACTION { None, Restart, ReloadBootstrapper, Restart2 }

    public enum BOOTSTRAPPER_CACHEVERIFYCOMPLETE_ACTION { None, RetryVerification, RetryAcquisition }

    public enum BOOTSTRAPPER_EXECUTEPACKAGECOMPLETE_ACTION { None, Restart, Suspend, Retry }
}
