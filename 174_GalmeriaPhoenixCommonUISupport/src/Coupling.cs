namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum Coupling
    {
        Absolute,
        Relative,
        // 179 StreamConfigurationData (the accessories' stream settings: one option, the same on both ears)
        Symmetrical = Absolute,
        // 179 SoundPerceptionSelection ("keeps both sides on the same value": the same value written to the other side)
        Synchronized = Absolute,
        // 179 FrequencyLoweringData ("the other ear's value is derived rather than copied one-for-one": the step change applied there)
        SlaveCalculated = Relative
    }
}
