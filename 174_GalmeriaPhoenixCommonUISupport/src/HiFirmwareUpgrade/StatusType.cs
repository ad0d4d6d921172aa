namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade
{
  /// <summary>
  /// Members have implicit values by position. Inserting or reordering a member shifts the numbers
  /// of every later member, including the retained compatibility entries at the end.
  /// </summary>
  public enum StatusType
  {
    BackupBondingListError,
    BackupBondingListErrorRechargeable,
    CannotRestoreHiSettings,
    CommunicatingWithServer,
    InstrumentMismatch,
    InstrumentNotUpdatedBatteryLow,
    InstrumentNotUpdatedRechargeableBatteryLowSuggestion,
    InstrumentNotUpdatedCannotConnInstr,
    InstrumentNotUpdatedPrgMedium,
    InstrumentNotUpdatedRechargeableBatteryLow,
    InstrumentNotUpdatedUnknownError,
    NoInternetConnection,
    ProgrammingDeviceUnavailable,
    ProgrammingDeviceUnsupported,
    RestoreBondingListError,
    RestoreBondingListStatus,
    UnableToGetFirmwareWebService400,
    UnableToGetFirmwareWebService400NoIcon,
    UnableToGetFirmwareWebService500,
    UnableToGetFirmwareWebServiceDown,
    UnableToGetNewFirmware,
    UnrecognizedDevice,
    UnrecognizedDevice404,
    UpdateSucceeded,
    InstrumentDetectedOnWrongSide, // kept for backwards compatibility (Killed by US62645) replaced by StatusType.ProgrammingDeviceUnsupported
    TelririaProgrammerUnavailable, // kept for backwards compatibility (Killed by US48144) obsolete
    TelririaProgrammerCannotConnInstr, // kept for backwards compatibility (killed by US48144) obsolete
    // The connection to the instrument lost during detection (HiFirmwareUpgradeViewModelBase; over the NFMI/Telriria programmer or another medium)
    ConnectionLostHiU = TelririaProgrammerCannotConnInstr,
    ConnectionLostHi = InstrumentNotUpdatedCannotConnInstr,
    // 179's firmware upgrade wizard: the troubleshoot hint when no instrument connected over a wired medium (cannot connect the
    // instrument) and over another one (unknown error); the messages table holds these two
    NoConnectedDevice = InstrumentNotUpdatedCannotConnInstr,
    Unknown = InstrumentNotUpdatedUnknownError
  }
}
