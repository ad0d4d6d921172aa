/*
 * Implements INoahVersion as a settable major and minor file version pair.
 */
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class NoahVersionDto : INoahVersion
{
    public int FileMajorPart { get; set; }

    public int FileMinorPart { get; set; }
}
