/*
 * Reports whether an instrument configuration has local control: true unless both its push button
 * and its control wheel are None.
 */
namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    internal static class Helper
    {
        internal static bool HasAnyLocalControl(this HipcConfiguration instrument)
        {
            return !(instrument.PushButton() == "HIPC.PushButton.None" &&
                     instrument.ControlWheel() == "HIPC.ControlWheel.None");
        }
    }
}
