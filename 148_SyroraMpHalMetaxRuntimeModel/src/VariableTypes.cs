/*
 * Flag set of variable traits: apart from None, each member is a single bit, except ControlPointer
 * (3) and ControlElement (5), which combine Control with Pointer or Element.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    [Flags]
    public enum VariableTypes
    {
        None = 0,
        Control = 1,
        Pointer = 2,
        Element = 4,
        ControlPointer = 3,
        ControlElement = 5,
        Content = 8,
        ProgramCycleControl = 16,
        ProgramCycleConfiguration = 32,
        CoreDumpData = 64,
        CoreDumpMeta = 128,
        CoreDumpMetaData = 256,
        State = 512,
        ChipTypeDependent = 1024,
        ChipTypeUniqueReset = 2048,
        UniqueReset = 4096,
    }
}
