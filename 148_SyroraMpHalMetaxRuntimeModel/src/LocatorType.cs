namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// The numeric values are sorted into groups: 16 to 19 are NVRAM, 32 to 35 are RAM, and 48 to
    /// 50 are core dump. The negative values stand for activation requests.
    /// </summary>
    public enum LocatorType
    {
        NoC = 0,
        File = 1,
        Diet = 2,
        Raw = 3,
        RawFlash = 4,
        ActivateControlVector = -2,
        ActivateRegion = -1,
        ScopeRecordSelectionNvram = 16,
        EffectStateSelectionNvram = 17,
        EffectContentNvram = 18,
        ActionNvram = 19,
        Hiid = 20,
        ScopeRecordSelectionRam = 32,
        EffectStateSelectionRam = 33,
        EffectContentRam = 34,
        ActionRam = 35,
        CoreDumpMeta = 48,
        CoreDumpData = 49,
        CoreDumpMetaData = 50,

        // Names the protocol layer uses for the same kinds.
        ControlVector = ActivateControlVector,
        Region = ActivateRegion,
        Ram = NoC,
        RamNoc = NoC,
        Nvram = File,
        NvramFile = File,
        NVRAM = File,
        NvramIndirect = Diet,
        RawNvram = Raw,
        ActionAudiogramNvram = ActionNvram,
        ActionAudiogramRam = ActionRam,
        Flash = 51,
        MemoryMapAddress = 52,
        DataFlash = 53,
        NVM = 54,
        MetaxRam = 55,
        // The raw binary read of the instrument's memory (ReadRawBinaryChipCommand): on the Aurora protocol the raw
        // NVRAM read, its only raw read.
        System = Raw,
    }
}
