namespace Syrora.MpHal.DeviceSimulationManager
{
    using Syrora.MpHal.HearingInstrumentContracts;

    /// <summary>
    /// Creates the effect value providers the device simulation reads its settings from, filled
    /// from the device data.
    /// </summary>
    internal interface ISimulationEffectValueProviderFactory
    {
        /// <summary>Provider for one program of the device data, with that program's scope selected.</summary>
        ISimulationEffectValueProvider CreateForSpecificProgram(DeviceData deviceDataIn, string program);

        /// <summary>Provider for all of the device data; no scope is selected.</summary>
        ISimulationEffectValueProvider Create(DeviceData deviceDataIn);
    }
}
