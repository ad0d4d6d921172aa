/*
 * Declares per-slot charger control keyed by SlotId. Power supply and PWM state are each read and
 * written as an enabled flag plus an int, next to a PCB temperature read.
 */
namespace Galmeria.Cosmos
{
    public interface IDeveloperCharger
    {
        bool GetTemperaturePcb(out double Value);
        bool GetTemperature(uint SlotId, out double Value);
        bool GetPowerSupplyStatus(uint SlotId, out bool Enabled, out int Value);
        bool SetPowerSupplyStatus(uint SlotId, bool Enabled, int Value);
        bool GetPwmStatus(uint SlotId, out bool Enabled, out int DutyCycle);
        bool SetPwmStatus(uint SlotId, bool Enabled, int DutyCycle);
        bool EnablePwmOutput(uint SlotId);
        bool DisablePwmOutput(uint SlotId);
    }
}
