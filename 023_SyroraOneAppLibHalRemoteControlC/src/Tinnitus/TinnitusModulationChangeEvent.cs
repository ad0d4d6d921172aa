/*
 * Event carrying one side's new modulation type and whether it is changeable; unlike
 * TinnitusModulation it is a class, so its equality is by reference.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus
{
    public sealed class TinnitusModulationChangeEvent : HiEvent
    {
        public TinnitusModulationChangeEvent(
            Side side,
            TinnitusModulationType modulation,
            bool isChangeable) : base(side)
        {
            Modulation = modulation;
            IsChangeable = isChangeable;
        }

        public TinnitusModulationType Modulation { get; }
        public bool IsChangeable { get; }
    }
}
