/*
 * Declares the instrument selection operations: applying a new per-side selection to a session,
 * comparing selections side by side, checking release package versions and activation states, and
 * reading fitting level values. Selection results come back through an out SessionChanges.
 */
using Syrora.MpConfig;
using System;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    public interface IInstrumentSelectionEngine
    {
        void SelectInstruments(SessionData sessionData, Sideable<SelectedInstrument> newSelection, out SessionChanges sessionChanges);
        /// <summary>
        /// Takes an initial selection too, so changes can be judged against it and not only against
        /// what the session already holds.
        /// </summary>
        void SelectInstruments(SessionData sessionData, Sideable<SelectedInstrument> newSelection, Sideable<SelectedInstrument> initialSelection, out SessionChanges sessionChanges);

        /// <summary>
        /// The fitting level argument is optional and defaults to null.
        /// </summary>
        double GetFittingLevelValue(HipcConfiguration instrumentKey, String fittingLevel = null);

        /// <summary>
        /// Returns one compatibility flag per side; the last argument decides whether a differing
        /// removable speaker is accepted.
        /// </summary>
        Sideable<bool> AreSelectionsCompatible(Sideable<SelectedInstrument> firstSelection, Sideable<SelectedInstrument> secondSelection, bool allowDifferentRemovableSpeaker);

        Sideable<bool> HasHigherOrEqualReleasePackageVersion(Sideable<SelectedInstrument> thisSelection, Sideable<SelectedInstrument> thanSelection);
        bool HasDifferentReleasePackageVersion(Sideable<SelectedInstrument> currentSelection, Sideable<SelectedInstrument> newSelection);
        bool UpdatedSideHasLatestReleasePackageVersion(Sideable<SelectedInstrument> currentSelection, Sideable<SelectedInstrument> newSelection);
        Version GetLatestReleasePackageVersion(HipcConfiguration instrument);

        bool HasActivationState(HipcConfiguration instrument, ActivationState state);

        void HandleGeneralAndShadowPrograms(SessionData sessionData);
    }
}
