/*
 * Converts a battery lifespan reading from the hardware layer's type into the business-logic type
 * by copying its lifespan and threshold values.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal static class BatteryLifespanExtensions
{
    /// <summary>
    /// The adapter calls this through ?. so a null hardware result yields null without reaching
    /// this body.
    /// </summary>
    internal static global::Galmeria.Phoenix.BusinessLogic.BatteryLifespan ToPhoenixType(this global::Syrora.MpHal.UtilityManager.BatteryLifspan batteryLifespan)
    {
        return new global::Galmeria.Phoenix.BusinessLogic.BatteryLifespan
                   {
                       Lifespan = batteryLifespan.Lifespan,
                       LifespanThreshold = batteryLifespan.LifespanThreshold,
                   };
    }
}
