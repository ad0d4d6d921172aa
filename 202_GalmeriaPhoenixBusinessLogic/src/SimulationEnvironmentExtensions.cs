/*
 * Builds an acoustics configuration from a simulation environment by looking up acoustic options
 * for its instrument key and copying its verification flag. It throws InvalidOperationException
 * when the environment, the key or the looked-up options are null.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic
{
    public static class SimulationEnvironmentExtensions
    {
        public static AcousticsConfiguration GetAcousticsConfiguration(this SimulationEnvironment environment)
        {

            // The null-conditional catches both a null environment and a null key in one check.
            if (environment?.InstrumentKey == null)
            {
                throw new InvalidOperationException($"Simulation environment and the Instrument key cannot be null!");
            }

            var configuration = new AcousticsConfiguration
            {
                AcousticOptions = HipcConfigurationExtensions.GetAcousticOptions(environment.InstrumentKey),
                AcousticsVerified = environment.AcousticsVerified
            };

            if (configuration.AcousticOptions == null)
            {
                throw new InvalidOperationException($"The instrument Properties are not properly defined");
            }

            return configuration;
        }
    }
}
