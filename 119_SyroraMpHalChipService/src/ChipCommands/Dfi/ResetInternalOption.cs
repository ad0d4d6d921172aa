using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.Dfi
{
    /// <summary>
    /// Only Backdoor has an explicit value; the others follow as 1, 2 and 3, so inserting a member
    /// shifts every later value.
    /// </summary>
    [DataContract]
    public enum ResetInternalOption
    {
        Backdoor = 0,
        BootFromRam,
        BootFromNvram,
        BootIntoProgrammingMode,
        OpenBackdoor = Backdoor,
        BootRam = BootFromRam,
        LoadNvram = BootFromNvram,
        BootProgrammingMode = BootIntoProgrammingMode,
        ClosingMpi = 4,
        ForcingMpiSoftReset = 5,
        SelectingMpiPeripheralsReset = 6,
        SelectingMpiBootOnError = 7,
    }
}
