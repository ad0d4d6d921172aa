/*
 * Values start at 1, so a default, zero-valued MeasurementInfo matches no named member.
 */
namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    public enum MeasurementInfo
    {
        Start = 1,
        End = 2,
        Pause = 3,
        Restart = 4
    }
}
