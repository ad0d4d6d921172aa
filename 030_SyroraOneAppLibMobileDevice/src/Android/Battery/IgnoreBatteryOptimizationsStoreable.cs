/*
 * A repository record holding the battery-optimization denied flag under an Id.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Battery;

internal sealed record IgnoreBatteryOptimizationsStoreable(Guid Id, bool RequestDenied) : IStoreable;
