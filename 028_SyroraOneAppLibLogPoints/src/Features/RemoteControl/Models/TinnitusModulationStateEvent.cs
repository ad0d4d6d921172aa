/*
 * Defines an anonymous analytics event that snapshots a program's tinnitus modulation: its program
 * ID, whether modulation can be changed, and the current type. Each value is stored read-only as
 * passed in, with data-dictionary attributes on the class and every property.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.RemoteControl.Models;

[GodzillaDataDictionary(
    ValidFrom = "25H1",
    DataSensitivity = Sensitivity.ContainsNoPersonalData,
    Purpose = "Used to know how many users have modulation change option available")]
internal sealed class TinnitusModulationStateEvent :
    AnonymousDataEvent
{
    /// <summary>
    /// The event name is fixed to TinnitusModulationState; no argument is validated.
    /// </summary>
    public TinnitusModulationStateEvent(IAnonymousConsentDefinition consentDefinition, int programId,
        bool modulationEnabled, TinnitusModulationType modulationType) : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.TinnitusModulationState,
        consentDefinition)
    {
        ProgramId = programId;
        ModulationEnabled = modulationEnabled;
        CurrentModulation = modulationType;
    }

    /// <summary>
    /// The attribute lists 1-6 as the expected range; the constructor stores any int.
    /// </summary>
    [GodzillaDataDictionary(
        ValidFrom = "23H1",
        DataSensitivity = Sensitivity.ContainsNoPersonalData,
        Comment = "1-6",
        Purpose = "Current program Id")]
    public int ProgramId { get; }

    /// <summary>
    /// False means the user cannot change the modulation for this program.
    /// </summary>
    [GodzillaDataDictionary(
        ValidFrom = "25H1",
        DataSensitivity = Sensitivity.ContainsNoPersonalData,
        Purpose = "Information about whether user can change modulation")]
    public bool ModulationEnabled { get; }

    [GodzillaDataDictionary(
        ValidFrom = "25H1",
        DataSensitivity = Sensitivity.ContainsNoPersonalData,
        Purpose = "Information about current modulation")]
    public TinnitusModulationType CurrentModulation { get; }
}
