/*
 * Carries the connection state of a module talking to the REM system: a connected flag, an error
 * category and description, and a group of Sideable containers for device details plus a
 * measurement progress time.
 */
using System;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;

public class RemConnectionSessionData
{
    public string? ModuleName { get; set; } = null!;
    /// <summary>
    /// Starts false; nothing in this class changes it, so the code that opens the connection must
    /// set it.
    /// </summary>
    public bool IsConnectedToRem { get; set; } = false;
    public string? ErrorCategory { get; set; }
    public string? ErrorDescription { get; set; }
    /// <summary>
    /// Every Sideable starts from a new instance, so a fresh object never holds a
    /// null container.
    /// </summary>
    public Sideable<string?> Rationales { get; set; } = new Sideable<string?>();
    public Sideable<string?> Programs { get; set; } = new Sideable<string?>();
    public Sideable<string?> SerialNumbers { get; set; } = new Sideable<string?>();
    public Sideable<string?> FamilyNames { get; set; } = new Sideable<string?>();
    public Sideable<string?> Styles { get; set; } = new Sideable<string?>();
    public Sideable<string?> FittingLevels { get; set; } = new Sideable<string?>();
    public Sideable<string?> BatterySizes { get; set; } = new Sideable<string?>();
    public Sideable<DateTime> MeasurementProgressTime { get; set; } = new Sideable<DateTime>();
}
