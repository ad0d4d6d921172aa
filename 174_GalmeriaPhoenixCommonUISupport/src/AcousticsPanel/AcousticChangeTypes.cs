using System;

namespace Galmeria.Phoenix.CommonUI.Support.AcousticsPanel
{
    /// <summary>
    /// Values are powers of two so several changes can be combined and tested with HasFlag.
    /// </summary>
    [Flags]
    public enum AcousticChangeTypes
    {
        None = 0, // AcousticsViewModel's side with no current or initial acoustics (no change)
        AcousticsChanged = 1,
        EarpieceChanged = 2,
        HookSwitchedToCorda = 4,
        CordaSwitchedToHook = 8,
        ReturnedToInitialValues = 16,
        MouldSwitchedToDome = 32,
        DomeSwitchedToMould = 64
    }
}
