/*
 * Implements IProtocol with a single settable Number; ModuleDto.ToDto fills it.
 */
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class ProtocolDto : IProtocol
{
    public short Number { get; set; }
}
