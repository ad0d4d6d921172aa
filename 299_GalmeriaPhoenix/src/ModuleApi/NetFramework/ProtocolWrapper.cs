/*
 * Immutable IProtocol that holds only a protocol number.
 */
namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class ProtocolWrapper(short number) : IProtocol
    {
        public short Number { get; } = number;
    }
}
