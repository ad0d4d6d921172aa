namespace Galmeria.Phoenix.BusinessLogic.Office
{
  public enum OfficeConnectionStatus
  {
    /// <summary>
    /// Zero is ModuleNotConnected, so an uninitialized status reads as not connected.
    /// </summary>
    ModuleNotConnected = 0,
    ModuleConnected,
    InvalidConnectionKey,
    OtherModulesAlreadyRunning,
    ModuleNotRegistered,
    ModuleCategoryDoesNotExist,
    ModuleAlreadyRunning,
    NoNoahClientSelected,
    ConnectionFailed,
    DataProviderNotSupported,
    SqlServerTimeout,
    DatabaseDoesNotExist,
    Success = ModuleConnected,
    Failure = ConnectionFailed,
    ModuleNotConnect = ModuleNotConnected,
    Unknown = 12,
    MobileApp = 13,
    Connected = ModuleConnected
  }
}
