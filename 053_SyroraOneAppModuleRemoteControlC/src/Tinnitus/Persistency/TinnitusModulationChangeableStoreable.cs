using System;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.RemoteControl.Core.Tinnitus.Persistency;

/// <summary>
/// Whether tinnitus modulation is changeable for one program, as read from the instruments.
/// </summary>
public sealed class TinnitusModulationChangeableStoreable : IStoreable
{
    public Guid Id { get; set; }

    public int ProgramId { get; set; }

    public bool IsChangeable { get; set; }
}
