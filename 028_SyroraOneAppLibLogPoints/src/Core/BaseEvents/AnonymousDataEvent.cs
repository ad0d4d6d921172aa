/*
 * Serves as the base for anonymous analytics events. It passes null identity and identity provider
 * to the shared base, then throws during construction if the resulting privacy context is not
 * anonymous.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

[Open]
[GodzillaDataDictionary(Comment = "Creating an instance requires an anonymous consent", DataSensitivity = Sensitivity.NonPersonal, Purpose = "Base class for all non-personal events", ValidFrom = "23H1")]
internal class AnonymousDataEvent : OneAppBaseEvent, IAnonymousConsentDefinition
{
    public AnonymousDataEvent(EventName name, IAnonymousConsentDefinition consentDefinition)
       : base(name, consentDefinition, null!, null!)
    {
        // The base picks a personal context whenever the consent object is also an
        // IPersonalConsentDefinition. A consent that implements both interfaces therefore ends up
        // here, with null identities.
        if (!IsAnonymousEvent())
        {
            throw new InvalidOperationException("Event does not fulfill Godzilla anonymous event contract (null consent key, identity and idProvider");
        }
    }
}
