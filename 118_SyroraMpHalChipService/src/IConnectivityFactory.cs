/*
 * Creates the connectivity behaviour for a medium protocol string, given an execution context and
 * a memory chip accessor.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService;

internal interface IConnectivityFactory
{
    ConnectivityBehaviour Create(string mediumProtocol, IExecutionContextGeneral executionContextGeneral,
        IMemoryChipAccessor chipAccessor);
}
