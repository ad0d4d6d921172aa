/*
 * Exposes getter-only peer identity, remote flag and transport layer type of a programmer engine.
 */
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public interface ITelririaProgrammerEngine
{
    string PeerId { get; }
    string FormattedPeerId { get; }
    bool IsRemote { get; }
    string TransportLayerType { get; }
}
