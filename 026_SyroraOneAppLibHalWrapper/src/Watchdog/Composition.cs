/*
 * Registers Watchdog as a single shared instance under its implemented types.
 */
using DryIoc;


namespace Syrora.OneApp.Lib.Hal.Wrapper.Watchdog;

internal static class Composition
{
    public static void Register(IRegistrator registrator)
    {
        registrator.RegisterMany<Watchdog>(Reuse.Singleton);
    }
}
