/*
 * Carries an action's metadata as plain settable properties; ConvertedActionDto adds the data
 * blobs to it and SessionDto lists it, with DataType and ReferencedActions left nullable.
 */
using System;
using Galmeria.Phoenix.ModuleApi;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

public class ActionDto
{
    public DateTime ActionGroup { get; set; }

    public DateTime CreateDate { get; set; }

    public IDataType? DataType { get; set; }

    public string Description { get; set; } = null!;

    public bool Hidden { get; set; }

    public int Id { get; set; }

    public Guid Guid { get; set; }

    public DateTime LastModifiedDate { get; set; }

    public int ModuleId { get; set; }

    public int[]? ReferencedActions { get; set; }
}
