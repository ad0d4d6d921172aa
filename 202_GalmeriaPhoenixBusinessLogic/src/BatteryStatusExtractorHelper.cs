/*
 * Pulls the battery level and the discharge flag out of a flat dictionary keyed by dotted AppState
 * paths, and turns any lookup or cast failure into InvalidOperationException.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic
{
    public static class BatteryStatusExtractorHelper
    {
        public static uint GetBatteryLevel(IReadOnlyDictionary<string, object> data)
        {
            try
            {
                // Unboxing needs the stored value to be exactly a uint: a boxed int or long, a
                // null value or a missing key all throw and land in the catch.
                return (uint)data["AppState.Battery"];
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Contract not fulfilled, Battery not found in expected place inside AppState", ex.InnerException);
            }
        }

        public static bool GetIsDischarging(IReadOnlyDictionary<string, object> data)
        {
            try
            {
                return (bool)data["AppState.IsDischarging"];
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Contract not fulfilled, IsDischarging not found in expected place inside AppState", ex.InnerException);
            }
        }
    }
}
