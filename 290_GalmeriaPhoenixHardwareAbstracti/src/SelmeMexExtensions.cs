/*
 * Maps an ErrorEnum to the ExecutionResultValue with the same member name, matched
 * case-sensitively; a name with no match becomes ErrUnknown.
 */
using System;
using Gallavia.Exceptions;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public static class SelmeMexExtensions
    {
        public static ExecutionResultValue ToExecutionResult(this ErrorEnum e)
        {
            return Enum.TryParse(e.ToString(), out ExecutionResultValue executionResultValue)
                ? executionResultValue
                : ExecutionResultValue.ErrUnknown;
        }
    }
}
