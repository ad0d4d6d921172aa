using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Simulates the signal path of a hearing instrument as a chain of simulation blocks. The
    /// settings given to a call choose the blocks and their order: for every settings object the
    /// factory registered for its type creates one block, and every input signal runs through the
    /// whole chain. Each response carries the chain's output signal and the probes the blocks
    /// measured on the way.
    /// </summary>
    internal sealed class DeviceSimulationEngine : IDeviceSimulationEngine
    {
        private readonly ISimulationBlockFactory[] factories;

        internal DeviceSimulationEngine(IEnumerable<ISimulationBlockFactory> factories)
        {
            this.factories = factories.ToArray();
        }

        public Response[] Simulate(Signal[] signals, Settings[] settings)
        {
            if (signals == null) throw new ArgumentNullException(nameof(signals));
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            var blocks = settings.Select(CreateBlock).ToArray();
            return signals.Select(signal =>
            {
                var probes = new List<Probe>();
                // Blocks work on their input in place, so the caller's signal is copied first.
                var output = signal.DeepCopy();
                foreach (var block in blocks)
                {
                    output = block.Simulate(output, probes);
                }

                return new Response { Signal = output, Probes = probes.ToArray() };
            }).ToArray();
        }

        public Response[] SimulateDsp(Signal[] signals, IDictionary<string, object> dspParams, string[] probeNames)
        {
            return Simulate(signals, dspParams.ExtractDspSettings(probeNames));
        }

        /// <summary>
        /// The factory for the exact settings type is taken; otherwise the one for the nearest
        /// base type (e.g. a factory for front-end settings also serves derived settings that have
        /// no factory of their own).
        /// </summary>
        private ISimulationBlock CreateBlock(Settings settings)
        {
            for (var type = settings?.GetType(); type != null && type != typeof(Settings); type = type.BaseType)
            {
                var factory = factories.FirstOrDefault(f => f.SettingsType == type);
                if (factory != null)
                {
                    return factory.Create(settings);
                }
            }

            throw new NotSupportedException($"No simulation block for settings of type {settings?.GetType().FullName ?? "null"}");
        }
    }
}
