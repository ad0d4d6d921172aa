/*
 * Requests hazard notifications for an instrument: high power, with a flag for the IEC 711 case,
 * child safety, and earmould.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IInstrumentHazardsWarningNotificationProvider
{
    void RequestHighPowerNotification(bool isIec711Warning);
    void RequestChildSafetyNotification();
    void RequestEarmouldNotification();
}
