/*
 * Reset modes; only the four EnumMember values 0 to 3 belong to the data contract.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.Dfi
{
    [DataContract]
    public enum ResetInternalOption
    {
        [EnumMember]
        Backdoor = 0,
        [EnumMember]
        BootFromRam,
        [EnumMember]
        BootFromNvram,
        [EnumMember]
        BootIntoProgrammingMode,
        /// <summary>
        /// These aliases reuse 0 to 3, so ToString may return either name; ClosingMpi resumes at 4.
        /// </summary>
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
