/*
 * Flag values describing which acoustic changes happened; each member is a distinct power of two,
 * so several combine with bitwise OR.
 */
namespace Galmeria.Phoenix.GenieViews.Acoustics
{
    using System;

    [Flags]
    public enum AcousticChangeTypes
    {
        AcousticsChanged = 1,
        EarpieceChanged = 2,
        HookSwitchedToCorda = 4,
        CordaSwitchedToHook = 8,
        ReturnedToInitialValues = 16,
        MouldSwitchedToDome = 32,
        DomeSwitchedToMould = 64
    }
}
