/*
 * Reports whether audio clips are supported in the current fitting session. Some selected
 * instrument must have wireless RF, and at least one selected side must expose all three
 * audio-clip beep trimmers (mobile, landline, VoIP) under Unit=IndicatorGeneral. TryGetInstruments
 * fetches the selection snapshot, then HasWirelessRF and CanQueryForAudioClip check it in that
 * order. ConditionBase caches the result and clears it on requery and instrument-data events for
 * the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

[Export(new Type[] { typeof(ICondition) }, IsSingleton = true)]
internal sealed class AudioClipSupported : ConditionBase
{
    private readonly ITrimmerManager trimmerManager;
    private readonly IInstrumentSelectionManager instrumentSelectionManager;

    [ImportingConstructor]
    public AudioClipSupported(ConditionSupport conditionSupport, ITrimmerManager trimmerManager, IInstrumentSelectionManager instrumentSelectionManager)
        : base(conditionSupport)
    {
        this.trimmerManager = trimmerManager;
        this.instrumentSelectionManager = instrumentSelectionManager;
    }

    public override string Id
    {
        get { return "IsAudioClipSupported"; }
    }

    protected override bool IsTrue(object payload)
    {
        // No session or no snapshot ends evaluation before any trimmer query.
        if (!TryGetInstruments(out Sideable<InstrumentKey> instruments))
        {
            return false;
        }

        // The && runs the wireless check first; trimmer queries only happen when it passes.
        return HasWirelessRF(instruments) && CanQueryForAudioClip(instruments);
    }

    private bool TryGetInstruments(out Sideable<InstrumentKey> instruments)
    {
        var currentFittingSessionId = Context().FittingSessionId;
        // A null or empty session id counts as no session, so the selection manager is never asked
        // for it.
        if (string.IsNullOrEmpty(currentFittingSessionId))
        {
            instruments = null;
            return false;
        }
        instruments = this.instrumentSelectionManager.GetInstrumentSelectionSnapshot(currentFittingSessionId);
        if (instruments == null)
        {
            return false;
        }

        return true;
    }

    private bool CanQueryForAudioClip(Sideable<InstrumentKey> instruments)
    {
        // Only sides present in the selection are checked, and the first side with all three
        // trimmers returns true.
        foreach (var side in instruments.StrictSides())
        {
            // Paths are built with the concrete side name instead of a wildcard, so each query
            // concerns one side only.
            var mobileTrimmerPath = "SystemPart=HearingInstrument\\Side=" + side + "\\Unit=IndicatorGeneral\\Name=AudioClipMobileBeepOnOff";
            var landlineTrimmerPath = "SystemPart=HearingInstrument\\Side=" + side + "\\Unit=IndicatorGeneral\\Name=AudioClipLandlineBeepOnOff";
            var voipTrimmerPath = "SystemPart=HearingInstrument\\Side=" + side + "\\Unit=IndicatorGeneral\\Name=AudioClipVoIPBeepOnOff";
            var requiredAudioClipPaths = new List<string> { mobileTrimmerPath, landlineTrimmerPath, voipTrimmerPath };

            // The three queries' results are flattened and counted against three. If only the
            // mobile and landline paths exist, the count is 2 and this side fails. Context() is
            // read again for each query.
            bool allAudioClipTrimmersFound = requiredAudioClipPaths.Select(path => this.trimmerManager.QueryTrimmerPaths(Context().FittingSessionId, path)).SelectMany(x => x).ToArray().Length == requiredAudioClipPaths.Count;

            if (allAudioClipTrimmersFound)
            {
                return true;
            }
        }
        return false;
    }

    // One instrument with wireless RF on either side is enough.
    private bool HasWirelessRF(Sideable<InstrumentKey> instruments) => instruments.AsEnumerable().Any(InstrumentFeatures.HasWirelessRF);

    protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
    {
        this.IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
        IsInvalidatedWhenInstrumentDataChanges(fittingContext);
    }
}
