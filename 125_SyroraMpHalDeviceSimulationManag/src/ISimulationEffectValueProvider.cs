/*
 * Defines the lookup surface for simulation parameters: platform constants, and effect-scoped
 * constants or formula results, each in throwing and Try forms. It also covers effect existence,
 * program scope selection, the model provider and the generation version.
 */
namespace Syrora.MpHal.DeviceSimulationManager
{
    using System;
    using Syrora.MpHal.HardwareAbstractionInterfaces;

    public interface ISimulationEffectValueProvider
    {
        T GetEsPlatformParameter<T>(string parameterName);

        T GetParameter<T>(string parameterName, string effectName);

        ITransformationModelProvider TransformationModelProvider { get; }

        bool EffectExists(string effectName);

        bool TryGetParameter<T>(string parameterName, string effectName, out T constant);

        bool TryGetEsPlatformParameter<T>(string parameterName, out T parameter);

        void SetScopeSelection(string program);

        Version GetGenerationVersion();
    }
}
