using System;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// The ConnectivityFactory class, implementing IConnectivityFactory, is used when creating behaviours to search for a connectable device
/// </summary>
internal class ConnectivityFactory : IConnectivityFactory
{
    /// <inheritdoc/>
    public ConnectivityBehaviour Create(string mediumProtocol, IExecutionContextGeneral executionContextGeneral, IMemoryChipAccessor chipAccessor)
    {
        // Only the context is checked; the wireless behaviour is created without either argument.
        ArgumentNullException.ThrowIfNull(executionContextGeneral);

        // Only "BLE", in any letter case, gives the wireless behaviour; every other protocol
        // string gets the wired one.
        return mediumProtocol.Equals("BLE", StringComparison.InvariantCultureIgnoreCase)
            ? new WirelessConnectivityBehaviour()
            : new WiredConnectivityBehaviour(executionContextGeneral, chipAccessor);
    }
}
