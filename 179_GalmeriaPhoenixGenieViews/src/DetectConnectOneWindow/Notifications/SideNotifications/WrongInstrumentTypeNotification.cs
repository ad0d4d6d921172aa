/*
 * Warns when the connection conflicts recorded for an instrument's selected side include a family
 * or style mismatch with the selection. The message key is chosen from a feature toggle each time
 * Key is read, so the toggle configuration is resolved lazily on first use.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SideNotifications;

[Export(typeof(IOneWindowNotification))]
public class WrongInstrumentTypeNotification : OneWindowNotificationBase
{
    private readonly Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration;

    public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Warning;

    /// <summary>
    /// Evaluated on every access rather than cached, so the key follows the toggle's current value.
    /// </summary>
    public override string Key => IsFeatureEnabled(FeatureName.PhonakCaseSwitch) ? "String.Zentatra.ConnectDetect.Status.DifferentFamilyOrStyleThanSelected" : "String.ConnectDetect.Status.DifferentFamilyOrStyleThanSelected";

    [ImportingConstructor]
    public WrongInstrumentTypeNotification(Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration)
    {
        this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
    }

    public override bool ShouldBeDisplayed(
        IInstrumentData instrumentData,
        ReadOnlySideable<IInstrumentData> oneWindowSelection,
        IEnumerable<IInstrumentData> detectedInstruments,
        ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
    {
        if (!instrumentData.SelectedSide.HasValue)
        {
            throw new InvalidOperationException("Cannot get notification for an instrument that is not selected.");
        }

        // Only the instrument's own side is inspected, so a mismatch on the opposite side does not
        // show this message for this instrument.
        return HasConnectionConflict(connectionConflicts[instrumentData.SelectedSide.Value],
            ConnectConflictType.DifferentFamilyOrStyleThanSelected);
    }

    protected bool IsFeatureEnabled(FeatureName feature)
    {
        return queryFeatureTogglesConfiguration.Value.IsEnabled(feature);
    }
}
