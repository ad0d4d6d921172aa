/*
 * Records a user-triggered watch action as an anonymous analytics event. It passes the WatchAction
 * event name, the caller's consent definition and a fixed Apple/watchOS pair to the shared watch
 * event base, which builds the device description from them.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.WatchIntegration.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.WatchIntegration.Models;

[GodzillaDataDictionary(
    DataSensitivity = Sensitivity.Anonymous,
    Purpose = "App performance monitoring",
    ValidFrom = "23H1+")]
internal sealed class WatchActionEvent : WatchEvent
{
    private const string WatchManufacturer = "Apple";
    /// <summary>
    /// The path is fully qualified because this constant's own name hides the enum type inside the
    /// class.
    /// </summary>
    private const WatchOperatingSystem WatchOperatingSystem = Contracts.Features.WatchIntegration.Models.WatchOperatingSystem.WatchOs;

    public WatchActionEvent(IAnonymousConsentDefinition consentDefinition, string actionType)
        : base(
            eventName: BaseEvents.EventName.WatchAction,
            consentDefinition: consentDefinition,
            watchManufacturer: WatchManufacturer,
            watchOperatingSystem: WatchOperatingSystem)
    {
        // The value is stored as given and is not checked against the values listed in the
        // attribute below.
        ActionType = actionType;
    }

    [GodzillaDataDictionary(
        Comment = "{ \"ChangeMute\" | \"ChangeProgram\" | \"ChangeVolume\" | \"ChangeSoundBooster\" | \"DisableRemoteMic\" }",
        DataSensitivity = Sensitivity.Anonymous,
        Purpose = "Type of action triggered by user",
        ValidFrom = "23H1+")]
    public string ActionType { get; }
}
