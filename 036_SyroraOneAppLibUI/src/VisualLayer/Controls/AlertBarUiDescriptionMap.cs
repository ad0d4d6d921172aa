/*
 * Turns app messages into alert bar descriptions through a table keyed by message id, built once
 * when the object is constructed. Each entry is a factory closure, so the localizer, and for one
 * entry the device platform, are consulted on every call to Map rather than at construction. Most
 * hearing-instrument status entries pick a left, right or both-sides text from the flags of a
 * HisStatusMessage and will throw for any other message type. Text falls back to the raw
 * translation key when the localizer returns nothing.
 */
using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// Map is the only public entry point; ids absent from the table are treated as a programming
/// error, not skipped.
/// </summary>
public sealed class AlertBarUiDescriptionMap : IAlertBarUiDescriptionMap
{
    /// <summary>
    /// Holds one factory per message id; filled by the constructor and never changed afterwards.
    /// </summary>
    private readonly Dictionary<AppMessageId, Func<AppMessage, AlertBarUiDescription>> _descriptions;
    private readonly ILocalizer _localizer;
    private readonly IDeviceInfo _deviceInfo;

    public AlertBarUiDescriptionMap(ILocalizer localizer, IDeviceInfo deviceInfo)
    {
        _localizer = localizer;
        _deviceInfo = deviceInfo;
        // Runs after both dependencies are assigned because the factories close over this instance
        // and read those fields when invoked.
        _descriptions = CreateDescriptions();
    }

    /// <summary>
    /// Returns null only for a null message; a known id always yields a new description built from
    /// current localized text.
    /// </summary>
    public AlertBarUiDescription? Map(AppMessage message)
    {
        if (message == null)
            return null;

        // An id with no entry throws ArgumentException instead of returning null, so a new message
        // id without a table entry fails loudly at its first display.
        if (!_descriptions.TryGetValue(message.Id, out Func<AppMessage, AlertBarUiDescription>? descriptionFunc))
            throw new ArgumentException($"UI description for message {message.Id} is missing. To fix, add it in {nameof(CreateDescriptions)}");

        return descriptionFunc(message);
    }

    /// <summary>
    /// Several detecting entries reuse the connecting keys for a single side and differ only in the
    /// both-sides key. Connected is the only entry with an auto-hide delay (2.5 seconds) and
    /// isStandaloneAlert set to false.
    /// </summary>
    private Dictionary<AppMessageId, Func<AppMessage, AlertBarUiDescription>> CreateDescriptions() =>
        new()
        {
            {
                AppMessageId.BluetoothOff,
                CreateDescriptionForPlatform(
                    "AlertBar_BluetoothOff",
                    AlertBarVisualStatesDefinitions.DangerToggle,
                    AlertBarVisualStatesDefinitions.DangerChevron)
            },
            { AppMessageId.NoBluetoothPermission, CreateDescription(Translations.Strings.Common_AllowBluetoothUse, AlertBarVisualStatesDefinitions.DangerChevron) },
            { AppMessageId.HIsUnpaired, CreateDescription("AlertBar_HIsUnpaired", AlertBarVisualStatesDefinitions.DangerChevron) },
            {
                AppMessageId.HIsDisconnected,
                CreateShortDescriptionForHis(
                    "AlertBar_LeftHIDisconnected",
                    "AlertBar_RightHIDisconnected",
                    "AlertBar_HIsDisconnectedShowTips",
                    AlertBarVisualStatesDefinitions.WarningChevron)
            },
            {
                AppMessageId.HIsCharging,
                CreateShortDescriptionForHis(
                    "AlertBar_LeftHICharging",
                    "AlertBar_RightHICharging",
                    "AlertBar_HIsCharging",
                    AlertBarVisualStatesDefinitions.InfoBattery)
            },
            {
                AppMessageId.HIsCharged,
                CreateShortDescriptionForHis(
                    "AlertBar_LeftHICharged",
                    "AlertBar_RightHICharged",
                    "AlertBar_HIsCharged",
                    AlertBarVisualStatesDefinitions.Success)
            },
            {
                AppMessageId.HIsConnecting,
                CreateShortDescriptionForHis(
                    "AlertBar_LeftHIConnecting",
                    "AlertBar_RightHIConnecting",
                    "AlertBar_HIsConnecting",
                    AlertBarVisualStatesDefinitions.WarningProgress)
            },
            {
                AppMessageId.HIsDetecting,
                CreateShortDescriptionForHis(
                    "AlertBar_LeftHIConnecting",
                    "AlertBar_RightHIConnecting",
                    "AlertBar_HIsDetecting",
                    AlertBarVisualStatesDefinitions.WarningProgress)
            },
            {
                AppMessageId.HIsDetectingLongRunning,
                CreateShortDescriptionForHis(
                    "AlertBar_LeftHIConnecting",
                    "AlertBar_RightHIConnecting",
                    "AlertBar_HIsDetectingSlow",
                    AlertBarVisualStatesDefinitions.WarningProgress)
            },
            {
                AppMessageId.HIsConnected,
                CreateShortDescriptionForHis(
                    "AlertBar_LeftHIConnected",
                    "AlertBar_RightHIConnected",
                    "AlertBar_HIsConnected",
                    AlertBarVisualStatesDefinitions.Success,
                    autoHideDelay: TimeSpan.FromSeconds(2.5),
                    isStandaloneAlert: false)
            },
            {
                AppMessageId.IncompatibleUtl,
                CreateDescription("Common_UpdateApp", AlertBarVisualStatesDefinitions.DangerChevron)
            },
            {
                AppMessageId.HIsFittingRecovery,
                CreateShortDescriptionForHis(
                    "AlertBar_LeftHIFittingRecovery",
                    "AlertBar_RightHIFittingRecovery",
                    "AlertBar_HIsFittingRecovery",
                    AlertBarVisualStatesDefinitions.DangerChevron)
            },
            {
                AppMessageId.FwUpdateUnfinished,
                CreateShortDescriptionForHis(
                    "AlertBar_LeftHIUpdateRecovery",
                    "AlertBar_RightHIUpdateRecovery",
                    "Common_CompleteTheUpdate",
                    AlertBarVisualStatesDefinitions.DangerChevron)
            },
            {
                AppMessageId.NetworkDisconnected,
                CreateDescription("AlertBar_TurnInternetAccessOn", AlertBarVisualStatesDefinitions.DangerNoIcon)
            },
        };

    /// <summary>
    /// Returns a factory that ignores the message and resolves the translation each time it is
    /// invoked.
    /// </summary>
    private Func<AppMessage, AlertBarUiDescription> CreateDescription(
        string translationId,
        AlertBarVisualState visualState,
        TimeSpan? autoHideDelay = null,
        bool isStandaloneAlert = true) =>
        _ => new(
            GetMessage(translationId),
            visualState,
            autoHideDelay,
            isStandaloneAlert);

    /// <summary>
    /// The first visual state applies on Android, and the second applies on every other platform
    /// the device reports.
    /// </summary>
    private Func<AppMessage, AlertBarUiDescription> CreateDescriptionForPlatform(
        string translationId,
        AlertBarVisualState visualStateAndroid,
        AlertBarVisualState visualStateIos,
        TimeSpan? autoHideDelay = null,
        bool isStandaloneAlert = true) =>
        _ =>
        {
            // The platform is read per invocation, not cached when the table is built.
            AlertBarVisualState visualState = _deviceInfo.GetPlatform() == Syrora.OneApp.Lib.MobileDevice.Contracts.Platform.Android ? visualStateAndroid : visualStateIos;
            return new AlertBarUiDescription(
                GetMessage(translationId),
                visualState,
                autoHideDelay,
                isStandaloneAlert);
        };

    /// <summary>
    /// Returns a factory whose text depends on which side the message reports; the visual state and
    /// timing are the same for all three texts.
    /// </summary>
    private Func<AppMessage, AlertBarUiDescription> CreateShortDescriptionForHis(
        string leftHiTranslationId,
        string rightHiTranslationId,
        string bothHiTranslationId,
        AlertBarVisualState visualState,
        TimeSpan? autoHideDelay = null,
        bool isStandaloneAlert = true) =>
        (appMessage) =>
        {
            // A message whose id maps here but whose type is not HisStatusMessage throws
            // InvalidCastException.
            if (appMessage is not HisStatusMessage msg)
                throw new InvalidCastException("Message passed to CreateShortDescriptionForHis has to be of type HisStatusMessage");

            string longMsgId = GetMessageBySide(msg, leftHiTranslationId, rightHiTranslationId, bothHiTranslationId);

            return new AlertBarUiDescription(
                GetMessage(longMsgId),
                visualState,
                autoHideDelay,
                isStandaloneAlert);
        };

    /// <summary>
    /// Left true with Right false or null gives onLeft, and Left false with Right true gives
    /// onRight. Both true, or neither true (including null), gives onBoth.
    /// </summary>
    private static string GetMessageBySide(HisStatusMessage msg, string onLeft, string onRight, string onBoth)
    {
        // Arm order matters: the not-both-true guard keeps a message with both sides true from
        // matching the left arm, so it falls through to onBoth.
        string messageId = msg switch
        {
            not { Left: true, Right: true } when msg.Left == true => onLeft,
            not { Left: true, Right: true } when msg.Right == true => onRight,
            _ => onBoth
        };

        return messageId;
    }

    /// <summary>
    /// Never returns null or empty: a null or empty translation yields the key itself, so a missing
    /// translation still shows readable text.
    /// </summary>
    private string GetMessage(string translationId)
    {
        string msg = _localizer.GetString(translationId);

        if (!string.IsNullOrEmpty(msg))
            return msg;

        return translationId;
    }
}
