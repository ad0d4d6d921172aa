/*
 * Names the hf_counterreset table and its columns: a row id, a serial number, a reset date, and
 * three last_ columns for daily, monthly and fitting.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.CounterReset;

internal static class CounterResetTableIdentifiers
{
    public const string TableName = "hf_counterreset";
    public const string Id = "id";
    public const string SerialNumber = "serial_number";
    public const string ResetDate = "reset_date";
    public const string LastDaily = "last_daily";
    public const string LastMonthly = "last_monthly";
    public const string LastFitting = "last_fitting";
}
