/*
 * Provides the DemoFlex-scoped firmware-upgrade support, exported once under the DemoFlex scope
 * name for several upgrade and module interfaces. It reuses the base upgrade flow and changes
 * three things. Preference changes trigger no reaction. A successful upgrade from a session or
 * detection that is not current has its notification removed. Successful price-point changes in
 * the current context are reported to usage logging.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;

using System;
using Application.ApplicationCore;
using Application.BusinessTierFacade;
using ApplicationService.LoggingService;
using BusinessLogic.FirmwareUpgradeManager;
using BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using BusinessLogic.InstrumentSelectionManager;
using Composition;
using Core;
using NotificationCenter;
using Galmeria.Phoenix.CommonUI.Preferences; // was "using Preferences;", which inside CommonUI.Support finds 174's CommonUI.Support.Preferences; IPreferenceManager and PreferenceChangedEvent are 172's
using static Galmeria.Phoenix.Application.ApplicationCore.EventThread;
using static Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade.UpgradeScope; // nameof(DemoFlex) is the DemoFlex scope's name, the export name the DemoFlex callers use

#pragma warning disable IDISP006, IDISP008
[Export(nameof(DemoFlex), typeof(IInstrumentFirmwareUpgradeSupport), typeof(IFirmwareUpgradeSupport), typeof(IFirmwareUpgradeInformationProvider), typeof(IPhoenixModule), IsSingleton = true)]
internal class DemoFlexInstrumentFirmwareUpgradeSupport : InstrumentFirmwareUpgradeSupport
{
    /// <summary>
    /// Resolved only when a price-point change is reported, so the usage logger is not created
    /// during construction.
    /// </summary>
    private readonly Lazy<IUsageLoggingCommon> usageLogger;

    [ImportingConstructor]
    public DemoFlexInstrumentFirmwareUpgradeSupport([Instance(nameof(DemoFlex))] Lazy<IHiUpgradeSessionInformationProvider> hiFirmwareUpgradeSessionInformationProvider, Lazy<IHiFirmwareUpgradeManager> hiFirmwareUpgradeManager, Lazy<IFirmwareUpgradeManager> firmwareUpgradeManager, Lazy<IProgressTimers> progressTimers, Lazy<IProvideFittingSession> provideFittingSession, Lazy<ICommunicationDevicesProvider> communicationDevicesProvider, [Instance(nameof(BondingListBackupHelper))] Lazy<UpgradeFlowDecisionMaker> upgradeFlowDecisionMaker, IModuleSupport moduleSupport, Lazy<IInstrumentSelectionManager> instrumentSelectionManager, Lazy<IPreferenceManager> preferenceManager, Lazy<IKnowConnectedSides> connectedSidesInfo, [Instance(IsOptional = true)] Lazy<INotificationCenter> notificationCenter, Lazy<IUiLocaleManager> uiLocaleManager, Lazy<IPhoenixVersion> phoenixVersion, Lazy<IUsageLoggingCommon> usageLogger, Lazy<IPhoenixApplicationSettings> applicationSettings, [Instance(IsOptional = true)] Lazy<ILogging<InstrumentFirmwareUpgradeSupport>>? logging = null)
        : base(hiFirmwareUpgradeSessionInformationProvider, hiFirmwareUpgradeManager, firmwareUpgradeManager, progressTimers, provideFittingSession, communicationDevicesProvider, upgradeFlowDecisionMaker, moduleSupport, instrumentSelectionManager, preferenceManager, connectedSidesInfo, notificationCenter, uiLocaleManager, phoenixVersion, applicationSettings, logging)
    {
        this.usageLogger = usageLogger;
    }

    public override void Initialize()
    {
        // The base setup runs before this handler is added, so the price-point subscription sits
        // beside the base class's own subscriptions.
        base.Initialize();
        // Without this subscription, the class never sees price-point changes, and
        // OnPricePointChangeSucceeded is not called.
        this.SubscribeToEvent<PricePointChangeSucceededEvent>(this.OnPricePointChangeSucceeded);
    }

    /// <summary>
    /// The base method is not called, so this override fully replaces the base reaction to
    /// preference changes.
    /// </summary>
    protected override void OnPreferenceChanged(PreferenceChangedEvent obj)
    {
        // No notifications for DemoFlex
    }

    protected override void OnInstrumentUpgradeSucceeded(InstrumentUpgradeSucceededEvent obj)
    {
        // The base handling runs first. Afterwards, a stale-context event has the notification
        // removed for its one side, with that side's cache cleared.
        base.OnInstrumentUpgradeSucceeded(obj);
        if (!this.IsContextCurrent(obj.UpgradeSessionId, obj.DetectId))
        {
            // Do not show notification for none current context.
            this.RemoveNotificationAndCleanCache([obj.Side]);
        }
    }

    private void OnPricePointChangeSucceeded(PricePointChangeSucceededEvent e)
    {
        this.LogEvent(nameof(this.OnPricePointChangeSucceeded));
        // An event is checked by both its upgrade session id and its detect id. On a mismatch, it
        // is logged as wrong context and dropped, so only changes in the current context are
        // counted.
        if (!this.IsContextCurrent(e.UpgradeSessionId, e.DetectId))
        {
            this.LogWrongContext(e.UpgradeSessionId, e.DetectId, nameof(this.OnPricePointChangeSucceeded));
            return;
        }

        // The new model is passed first and the previous model second.
        this.usageLogger.Value.DemoFlexPricePointApplied(e.NewInternalInstrumentModel, e.PreviousInternalInstrumentModel);
    }
}
