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
        // The flash a firmware image is written to: on the Aurora protocol the raw NVRAM (written and read back by address).
        Flash = Raw,
        // RAM behind a route (the write driver's place, a NoC register): the DMA write of the programming protocol.
        MemoryMapAddress = RamNoc,
        DataFlash = 53,
        // The non-volatile memory the update id is read from at address 0: the same raw NVRAM as Flash.
        NVM = Raw,
        // RAM behind a route (the front-end chip's registers, the NVRAM driver's place): the DMA read and write of the
        // programming protocol.
        MetaxRam = RamNoc,
        // The raw binary read of the instrument's memory (ReadRawBinaryChipCommand): on the Aurora protocol the raw
        // NVRAM read, its only raw read.
        System = Raw,
    }
}
