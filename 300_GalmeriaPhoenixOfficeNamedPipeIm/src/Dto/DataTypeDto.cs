/*
 * Settable implementation of IDataType holding three short values: Code, Format and FormatExt.
 */
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public sealed class DataTypeDto : IDataType
{
    public short Code { get; set; }
    public short Format { get; set; }
    public short FormatExt { get; set; }
}
