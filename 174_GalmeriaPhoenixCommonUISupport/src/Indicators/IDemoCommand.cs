/*
 * Contract for an indicator demonstration command. Initialize binds it to a notification type with
 * its demo id, an ear side and a cancellation token, and it is available unless told otherwise;
 * event subscription is started and stopped explicitly.
 */
using System.Threading;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
  public interface IDemoCommand
  {
    UICommand Command { get; }
    string DemoType { get; }
    void Initialize(KeyValuePair<NotificationType, string> demoIdByType, StrictSide side, CancellationToken cancellationToken, bool isAvailable = true);
    void SubscribeToEvents();
    void UnsubscribeFromEvents();
  }
}
