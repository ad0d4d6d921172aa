/*
 * Exposes the selected instruments per side as an observable sideable, along with queries derived
 * from them: which sides have an instrument, monaural or binaural, whether saving is in progress,
 * and follow-up fitting per side. It also changes the selection for a fitting session and offers
 * helpers that compare instrument filters, format serial numbers, map detect information to an
 * instrument key, and read fitting levels.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface ISelectionSupport
{
    ObservableSideable<InstrumentKey> Instruments { get; }

    IEnumerable<StrictSide> AvailableSides { get; }

    bool HasLeftInstrument { get; }

    bool HasRightInstrument { get; }

    bool HasAnyInstrument { get; }

    bool IsMonaural { get; }

    bool IsBinaural { get; }

    bool IsSaving { get; }

    Sideable<bool> IsFollowUpFitting { get; }

    bool HasInstrument(StrictSide side);

    void Refresh();

    void SelectInstruments(string fittingSessionId, Sideable<InstrumentKey> newSelection);

    /// <summary>
    /// Like the overload above, but it also passes an initial selection alongside the new one.
    /// </summary>
    void SelectInstruments(string fittingSessionId, Sideable<InstrumentKey> newSelection, Sideable<InstrumentKey> initialSelection);

    void InvalidateSmartSpeakerModuleData(string fittingSessionId, StrictSide side);

    bool InstrumentFilterEquals(InstrumentFilter first, InstrumentFilter other);

    bool InstrumentFilterForStyleEquals(InstrumentFilter first, InstrumentFilter other, bool includeSide);

    string SerialNumberForDisplay(string serial);

    InstrumentKey ToInstrumentKey(DetectInformation detectInformation);

    /// <summary>
    /// fittingLevel defaults to null, and the parameter named instrumentKey is a HipcConfiguration.
    /// </summary>
    double GetFittingLevelValue(HipcConfiguration instrumentKey, string fittingLevel = null);

    bool HasPowerFittingLevel(HipcConfiguration instrument);

    bool HasSuperPowerFittingLevel(HipcConfiguration instrument);

    FamilyKey GetSelectedFamily();

    bool IsSelectedHiGenerationOrLater(Version compareToVersion);
}
