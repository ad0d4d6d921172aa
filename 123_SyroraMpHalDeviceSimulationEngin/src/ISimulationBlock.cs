using System.Collections.Generic;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// One block of the simulated signal path (microphone, analysis filterbank, gain path, MPO,
    /// receiver, ...). A block turns its input signal into its output signal and appends the
    /// probes it measures on the way.
    /// </summary>
    internal interface ISimulationBlock
    {
        Signal Simulate(Signal inputGeneric, IList<Probe> probePoints);
    }
}
