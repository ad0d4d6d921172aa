/*
 * Creates a ProgrammingProtocol for a protocol version, defaulting to Aurora.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal interface IProgrammingProtocolFactory
    {
        ProgrammingProtocol Create(ProgrammingProtocolVersions programmingProtocolVersion = ProgrammingProtocolVersions.Aurora);
    }
}
