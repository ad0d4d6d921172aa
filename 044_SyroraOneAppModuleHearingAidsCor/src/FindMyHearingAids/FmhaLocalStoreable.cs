/*
 * Records persisted per side: a repository Id plus a geolocation with its timestamp.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;

public sealed record FmhaLocalStorageStoreable(Guid Id, FmhaLocationModel FmhaLocation) : IStoreable;

public sealed record FmhaLocationModel(Microsoft.Maui.Devices.Sensors.Location GeoLocation, DateTime Timestamp);
