/*
 * Implements IFastView as a settable format plus optional byte payload; NewActionDto.SetFastView
 * creates one.
 */
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class FastViewDto : IFastView
{
    public NoahFastViewDataFormat Format { get; set; }

    public byte[]? Data { get; set; }
}
