/*
 * Serves as the common base for app analytics events. The constructor chooses a personal or
 * anonymous privacy context from the consent's runtime type, prefixes the event name with the app
 * namespace, and keeps the consent so its id and version can be exposed through the explicit
 * IConsentDefinition members. Subclasses enforce the anonymous or the personal contract. SessionId
 * stays empty until a caller sets it.
 */
using System;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;


namespace Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

internal abstract class OneAppBaseEvent : EventBase, IConsentDefinition
{
    private readonly IConsentDefinition _consentDefinition;

    protected const string OneAppNamespace = "Syrora.OneApp.";

    [GodzillaDataDictionary(Comment = "Only used with anonymous events. i.e. d8dd6830-b25f-e161-c9c4-d2f00abcd5fa", DataSensitivity = Sensitivity.NonPersonal, Purpose = "Unique session ID. Generated once when the application is started. It is common to all events until the application is closed.", ValidFrom = "23H1")]
    public string SessionId { get; set; } = string.Empty;

    /// <summary>
    /// Only the consent's type decides the context. For an anonymous consent, identity and
    /// identityProvider are ignored, and the consent id and version are not read.
    /// </summary>
    protected OneAppBaseEvent(EventName name, IConsentDefinition consentDefinition, string identity, string identityProvider)
       : base(consentDefinition is IPersonalConsentDefinition ?
            EventPrivacyContext
               .CreatePersonalContext(consentDefinition.ConsentId.ToString(), consentDefinition.ConsentVersion, identity, identityProvider) :
            EventPrivacyContext
               .CreateAnonymousContext())
    {
        _consentDefinition = consentDefinition;
        // For example, name HiConnected becomes "Syrora.OneApp.HiConnected".
        EventName = OneAppNamespace + name;
    }

    public override string EventName { get; }

    /// <summary>
    /// Subclasses override this to raise the version; for example, HiConnectedEvent reports
    /// 2.0.0.0.
    /// </summary>
    public override global::System.Version EventVersion => new global::System.Version(1, 0, 0, 0);

    public bool IsAnonymousEvent() => PrivacyContext.IsAnonymous;

    public bool IsPersonalEvent() => !PrivacyContext.IsAnonymous;

    /// <summary>
    /// These forward to the wrapped consent. A copy built by passing an event as its own consent
    /// resolves the id and version through that event.
    /// </summary>
    Guid IConsentDefinition.ConsentId => _consentDefinition.ConsentId;

    global::System.Version IConsentDefinition.ConsentVersion => _consentDefinition.ConsentVersion;
}
