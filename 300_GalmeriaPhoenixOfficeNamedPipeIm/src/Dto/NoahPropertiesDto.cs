/*
 * Implements INoahProperties with settable, all-optional fields; ServerVersion can hold a
 * NoahVersionDto.
 */
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class NoahPropertiesDto : INoahProperties
{
    public int? MaxFastViewBlobSize { get; set; }
    public string? ServerMachineName { get; set; }
    public INoahVersion? ServerVersion { get; set; }
}
