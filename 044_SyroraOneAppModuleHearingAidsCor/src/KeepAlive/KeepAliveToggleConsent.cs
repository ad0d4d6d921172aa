/*
 * Presents the keep-alive setting as a toggle consent. The title and description come from
 * localized strings, support follows a local feature toggle, and the granted state reads the
 * manager's current Enabled flag. The grant and withdraw flows log the user action and write the
 * new state straight to the manager, returning tasks that have already completed.
 */
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.KeepAppAlive;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;

namespace Syrora.OneApp.Module.HearingAids.Core.KeepAlive;

public sealed class KeepAliveToggleConsent : IToggleConsent
{
    public KeepAliveToggleConsent(
        ILocalizer localizer,
        ILocalFeatureToggles featureToggles,
        IKeepAppAliveManager keepAliveManager,
        IAppLogger<KeepAliveToggleConsent> logger)
    {
        _localizer = localizer;
        _featureToggles = featureToggles;
        _keepAliveManager = keepAliveManager;
        _logger = logger;
    }

    private readonly ILocalizer _localizer;
    private readonly ILocalFeatureToggles _featureToggles;
    private readonly IKeepAppAliveManager _keepAliveManager;
    private readonly IAppLogger _logger;
   
    public string Title => _localizer.GetString("AppSettings_KeepAlive_Title");
    public string Description => _localizer.GetString("AppSettings_KeepAlive_Description");
    public ToggleViabilities Viabilities => ToggleViabilities.OnboardingManagement;
    public Guid OrderingKey => ToggleConsentsOrderingIds.KeepAliveConsentOrderId;

    public Task<bool> IsFeatureSupported()
    {
        return Task.FromResult(_featureToggles.IsKeepAliveEnabled);
    }

    /// <summary>
    /// Nullable only to match the interface; this implementation always yields true or false, never
    /// null.
    /// </summary>
    public Task<bool?> IsGrantedAsync()
    {
        return Task.FromResult<bool?>(_keepAliveManager.Enabled);
    }

    /// <summary>
    /// No prompt is shown here; the manager is already updated by the time the returned task is
    /// awaited.
    /// </summary>
    public Task StartGrantFlowAsync()
    {
        _logger.Information($"Keep alive enabled by user");
        
        ToggleKeepAlive(true);

        return Task.CompletedTask;
    }

    public Task StartWithdrawFlowAsync()
    {
        _logger.Information($"Keep alive disabled by user");
        
        ToggleKeepAlive(false);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Shared by both flows, so grant and withdraw differ only in the flag passed and the log
    /// message.
    /// </summary>
    private void ToggleKeepAlive(bool isEnabled)
    {
        _keepAliveManager.SetEnabled(isEnabled);
    }
}
