using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Connectivity.Models;

/// <summary>
/// Event sent when a hearing instrument connection is lost. Its device payload holds only the side,
/// which may be null when the side is not known.
/// </summary>
[GodzillaDataDictionary(Comment = "Data dictionary seems to have some fields implementation is missing", DataSensitivity = Sensitivity.NonPersonal, Purpose = "App performance monitoring", ValidFrom = "23H1")]
internal sealed class HiConnectionLostEvent : AnonymousHiEvent
{
    /// <summary>Initializes a new instance of the <see cref="HiConnectionLostEvent"/> class.</summary>
    /// <param name="consentDefinition">The supplied <paramref name="consentDefinition"/> is mandatory according to the data dictionary.</param>
    /// <param name="side">The supplied <paramref name="side"/> is mapped to the respective properties of the class.</param>
    public HiConnectionLostEvent(IAnonymousConsentDefinition consentDefinition, Side? side)
       : base(side, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.HiConnectionLost, consentDefinition)
    {
    }
}
