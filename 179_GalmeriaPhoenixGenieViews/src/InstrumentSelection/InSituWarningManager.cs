/*
 * Shows a warning that a change will clear in-situ audiometry data, but only when such data
 * exists, either for any side or for one given side, and can close that warning again. The
 * existence checks go through the in-situ audiometry support. The notification is raised and
 * closed through the notification service with one shared token, so CloseWarning removes the
 * notifications requested with that token.
 */
namespace Galmeria.Phoenix.GenieViews.InstrumentSelection;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.Composition;

[Export(typeof(IInSituWarningManager), IsSingleton = true)]
public class InSituWarningManager : IInSituWarningManager
{
    /// <summary>
    /// Created once per process and shared by all instances, so a warning shown by one call can be
    /// closed by any later CloseWarning call.
    /// </summary>
    private static readonly Guid ChangeWillClearInSituAudiometryDataToken = Guid.NewGuid();

    /// <summary>
    /// Lazy, so the service is resolved only when a warning is first checked or closed.
    /// </summary>
    private readonly Lazy<INotificationService> notificationService;

    private readonly Lazy<IInSituAudiometrySupport> inSituAudiometrySupport;

    [ImportingConstructor]
    public InSituWarningManager(Lazy<INotificationService> notificationService, Lazy<IInSituAudiometrySupport> inSituAudiometrySupport)
    {
        this.notificationService = notificationService;
        this.inSituAudiometrySupport = inSituAudiometrySupport;
    }

    public void ShowWarningIfNecessary()
    {
        if (!inSituAudiometrySupport.Value.GetHasInSituAudiometryData())
        {
            return;
        }

        ShowWarning();
    }

    public void ShowWarningIfNecessary(StrictSide side)
    {
        if (!inSituAudiometrySupport.Value.GetHasInSituAudiometryData(side))
        {
            return;
        }

        ShowWarning();
    }

    private void ShowWarning()
    {
        // The only option offered is Cancel, and its action does nothing.
        notificationService.Value.RequestNotification(new Dictionary<string, Action>()
        {
            { "Cancel", () => { } },
        }, "String.Acoustics.ChangeWillClearInSituAudiometryData.Warning", Severity.Warning, ChangeWillClearInSituAudiometryDataToken);
    }

    public void CloseWarning()
    {
        notificationService.Value.CloseNotifications(ChangeWillClearInSituAudiometryDataToken);
    }
}
