/*
 * Serves as the base for anonymous events that attach a device record holding only the instrument
 * side. Subclasses may replace Device with a richer record after this constructor runs.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

[Open]
[GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "Base class for anonymous events containing Device data", ValidFrom = "23H1")]
internal class AnonymousHiEvent : AnonymousDataEvent
{
    /// <summary>
    /// A null side leaves the device record without a side.
    /// </summary>
    public AnonymousHiEvent(Galmeria.DataDriven.Analytics.Base.Side? side, EventName name, IAnonymousConsentDefinition consentDefinition)
       : base(name, consentDefinition) => Device = new HIDevice { Side = side };
}
