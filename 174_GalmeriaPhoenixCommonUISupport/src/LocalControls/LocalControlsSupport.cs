/*
 * Single shared service answering questions about the selected instruments' local controls and
 * reading their on/off trimmers. Hardware questions go to InstrumentFeatures with instruments
 * taken from selection support, either for one side or for both. The Is...Enabled methods look up
 * a named trimmer in an array the caller passes, through PushButtonTrimmerHelper, without calling
 * the trimmer manager. GetTrimmers and the call-control checks query trimmer paths from the
 * trimmer manager for a session. Both dependencies are Lazy and resolved on first use.
 */
namespace Galmeria.Phoenix.CommonUI.Support.LocalControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// IsSingleton makes every importer share this one instance, so it keeps no per-session state;
    /// session ids come in as arguments.
    /// </summary>
    [Export(typeof(ILocalControlsSupport), IsSingleton = true)]
    public class LocalControlsSupport : ILocalControlsSupport
    {
        private readonly Lazy<ITrimmerManager> trimmerManager;

        private readonly Lazy<ISelectionSupport> selectionSupport;

        [ImportingConstructor]
        public LocalControlsSupport(            
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ITrimmerManager> trimmerManager)
        {
            this.selectionSupport = selectionSupport;
            this.trimmerManager = trimmerManager;            
        }

        public bool HasAnyPushButton(StrictSide side)
        {
            return InstrumentFeatures.HasAnyPushButton(this.selectionSupport.Value.Instruments[side]);
        }

        /// <summary>
        /// Evaluated on each read, so it follows the current instrument selection.
        /// </summary>
        public bool BinauralPbCompatibleInstruments => InstrumentFeatures.BinauralCompatibleInstruments(this.selectionSupport.Value.Instruments.ToSideable);

        public bool HasSinglePushButton(StrictSide side)
        {
            return InstrumentFeatures.IsSinglePushButton(this.selectionSupport.Value.Instruments[side]);
        }

        public bool HasDoublePushButton(StrictSide side)
        {
            return InstrumentFeatures.IsDoublePushButton(this.selectionSupport.Value.Instruments[side]);
        }

        public bool HasSingleAndDoublePushButton(StrictSide side)
        {
            return InstrumentFeatures.IsSingleAndDoublePushButton(this.selectionSupport.Value.Instruments[side]);            
        }

        public bool HasControlWheel(StrictSide side)
        {
            return InstrumentFeatures.HasControlWheel(this.selectionSupport.Value.Instruments[side]);
        }

        public bool HasVolumeControl(StrictSide side)
        {
            return InstrumentFeatures.HasVolumeControl(this.selectionSupport.Value.Instruments[side]);
        }

        public bool HasAnyWirelessRF => InstrumentFeatures.HasAnyWirelessRF(this.selectionSupport.Value.Instruments.ToSideable);

        public bool IsLocalControlEnabled(string trimmerName, string unitName, StrictSide side, Trimmer[] trimmers)
        {
            // The trimmer is found by side, trimmer name and unit name in the given array, and its
            // value is turned into a bool by ExtractTrimmerValue.
            return PushButtonTrimmerHelper.ExtractTrimmerValue(PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, trimmerName, unitName));
        }

        public bool IsProgramSwitchEnabled(StrictSide side, Trimmer[] trimmers)
        {
            // A null unit name is passed, as in the other on/off checks below.
            return this.IsLocalControlEnabled("ProgramChangeOnOff", null, side, trimmers);
        }

        public bool IsMuteEnabled(StrictSide side, Trimmer[] trimmers)
        {
            return this.IsLocalControlEnabled("MuteOnOff", null, side, trimmers);
        }

        public bool IsVolumeControlEnabled(StrictSide side, Trimmer[] trimmers)
        {
            return this.IsLocalControlEnabled("VolumeControlOnOff", null, side, trimmers);
        }

        public bool IsTinnitusVolumeControlEnabled(StrictSide side, Trimmer[] trimmers)
        {
            return this.IsLocalControlEnabled("TinnitusVolumeControlOnOff", null, side, trimmers);
        }

        public bool IsAnyVolumeControlEnabled(StrictSide side, Trimmer[] trimmers)
        {
            // True when either the standard or the tinnitus volume control is on.
            return this.IsVolumeControlEnabled(side, trimmers) || this.IsTinnitusVolumeControlEnabled(side, trimmers);
        }

        public bool IsBinauralLocalControlEnabled(string binauralTrimmerName, Trimmer[] trimmers)
        {
            // Binaural trimmers are found by name only, without a side.
            return PushButtonTrimmerHelper.ExtractTrimmerValue(PushButtonTrimmerHelper.TryGetBinauralTrimmer(trimmers, binauralTrimmerName));
        }

        public Trimmer[] GetTrimmers(string sessionId, IEnumerable<string> switchUnitTrimmersNames, IEnumerable<string> binauralUnitTrimmerNames, IEnumerable<string> endUserUnitTrimmerNames)
        {
            // Three searches: system LocalControl units, the instrument's Binaural unit and system
            // EndUserSettings units, each with no side and no trimmer name.
            var trimmerPathSearchStringForUnitLocalControlBinaural = TrimmerPath.Create(SystemPart.PhoenixSystem, null, "LocalControl", null);
            var trimmerPathSearchStringForBinaural = TrimmerPath.CreateBinaural(SystemPart.Instrument, "Binaural", null);
            var trimmerPathSearchStringForUnitEndUserSettings = TrimmerPath.Create(SystemPart.PhoenixSystem, null, "EndUserSettings", null);

            // Results are joined and kept when their unit part is in any of the three name lists,
            // whichever search found them; duplicates are not removed.
            var trimmerPaths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, trimmerPathSearchStringForUnitLocalControlBinaural)
                                .Concat(this.trimmerManager.Value.QueryTrimmerPaths(sessionId, trimmerPathSearchStringForBinaural))
                                .Concat(this.trimmerManager.Value.QueryTrimmerPaths(sessionId, trimmerPathSearchStringForUnitEndUserSettings))
                                .Where(path => switchUnitTrimmersNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.Unit)) || binauralUnitTrimmerNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.Unit)) || endUserUnitTrimmerNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.Unit))); 
            // ToArray runs the three lazy queries here, and all kept paths are read in one
            // GetTrimmers call.
            return this.trimmerManager.Value.GetTrimmers(sessionId, trimmerPaths.ToArray());
        }

        public bool HasCallControlAvailable(string sessionId, StrictSide side)
        {
            var trimmerPathSearchString = TrimmerPath.Create(SystemPart.PhoenixSystem, side, "LocalControl", "CallControlOnOff");
            // Only checks that such a trimmer path exists; its value is not read.
            return this.trimmerManager.Value.QueryTrimmerPaths(sessionId, trimmerPathSearchString).Any();
        }

        public bool HasTapCallControlAvailable(string sessionId, StrictSide? side)
        {
            // Unlike HasCallControlAvailable, the side may be null, and it is passed to
            // TrimmerPath.Create as given.
            var trimmerPathSearchString = TrimmerPath.Create(SystemPart.PhoenixSystem, side, "EndUserSettings", "TapCallControlOnOff");
            return this.trimmerManager.Value.QueryTrimmerPaths(sessionId, trimmerPathSearchString).Any();
        }        
    }
}
