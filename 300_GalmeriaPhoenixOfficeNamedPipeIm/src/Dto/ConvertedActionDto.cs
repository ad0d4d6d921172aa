/*
 * Extends ActionDto with an action's public and private data as raw byte arrays.
 */
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class ConvertedActionDto : ActionDto
{
    public byte[] PublicData { get; set; } = null!;
    public byte[] PrivateData { get; set; } = null!;
}
