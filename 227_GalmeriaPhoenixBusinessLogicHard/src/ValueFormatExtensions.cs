/*
 * Maps the business-logic core dump value format to the hardware one: Text, Integer and Float keep
 * their names. Any other value returns null rather than throwing, unlike the device-data update
 * conversions, which throw.
 */
using Syrora.MpHal.CoreDumpManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class ValueFormatExtensions
    {
        internal static ValueFormat? ToHalType(
            this Galmeria.Phoenix.BusinessLogic.CoreDump.ValueFormat valueFormat)
        {
            switch (valueFormat)
            {
                case global::Galmeria.Phoenix.BusinessLogic.CoreDump.ValueFormat.Text:
                    return ValueFormat.Text;

                case global::Galmeria.Phoenix.BusinessLogic.CoreDump.ValueFormat.Integer:
                    return ValueFormat.Integer;

                case global::Galmeria.Phoenix.BusinessLogic.CoreDump.ValueFormat.Float:
                    return ValueFormat.Float;

                default:
                    return null;
            }
        }
    }
}
