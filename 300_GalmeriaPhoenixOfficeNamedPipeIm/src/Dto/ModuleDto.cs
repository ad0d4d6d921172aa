/*
 * Implements IModule as a settable snapshot; ToDto copies any IModule into one and rebuilds its
 * protocols as ProtocolDto objects.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class ModuleDto : IModule
{
    public int ModuleId { get; set; }
    public string? Name { get; set; }
    public string? IMCServer { get; set; }
    public IReadOnlyList<IProtocol> Protocols { get; set; } = null!;

    /// <summary>
    /// Returns null for null input. A null Protocols on the source gives a null Protocols here;
    /// otherwise each protocol's Number is copied into a new list.
    /// </summary>
    public static ModuleDto? ToDto(IModule? module)
    {
        if (module is null)
        {
            return null;
        }

        return new ModuleDto
        {
            IMCServer = module.IMCServer,
            ModuleId = module.ModuleId,
            Name = module.Name,
            Protocols = module.Protocols?.Select(p => new ProtocolDto { Number = p.Number })?.ToList()!,
        };
    }
}
