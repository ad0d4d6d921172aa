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
    Connected = ModuleConnected,
    // The name 174's usage logging waits for (the office module connected) before it starts
    ServiceSessionEstablished = ModuleConnected,
    // 174's client export closes on the office's disconnect
    Disconnected = ModuleNotConnected,
    // 179's client import reads the import file's connection as opened when the module connected
    Opened = ModuleConnected
  }
}
