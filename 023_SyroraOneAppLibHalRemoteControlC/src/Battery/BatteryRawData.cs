/*
 * Positional record of one battery reading; only Level is non-nullable.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

public sealed record BatteryRawData(int Level, int? RemainingCharge, int? CurrentDraw, bool? BatteryLow, bool? Charging, bool? ChargingDone);
