/*
 * Holds optional left and right volume levels and mute flags together.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.RemoteControl.Core.VolumePersistency;

/// <summary>
/// Every member is nullable, so each side's value can be absent.
/// </summary>
public record TinnitusPersistenceVolume(int? LeftVolume, int? RightVolume, bool? LeftMuted, bool? RightMuted);
