/*
 * Describes a broadcast source: its address data, broadcast code and encryption flag, plus the
 * subgroups it offers and the selected one.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

[Open]
public record AuracastSource(string Name, byte? AddressType, byte[]? Address, string? BroadcastCode, byte[]? BroadcastId, byte? AdvertiserSid, bool Encrypted, List<AuracastSubgroup> Subgroups, AuracastSubgroup? SelectedSubgroup);
