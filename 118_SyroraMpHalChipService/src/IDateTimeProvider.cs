/*
 * Supplies the current time, a token validity span in minutes and the next private token.
 */
namespace Syrora.MpHal.ChipService;

internal interface IDateTimeProvider
{
    int TokenValidityTimeSpanInMinutes { get; }
    DateTime GetCurrentDateTime();
    int GetNextPrivateToken();
}
