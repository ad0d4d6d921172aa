/*
 * Works out for each side whether a program change can be made, and whether it is enabled, from
 * the current instrument selection of the fitting session. A side qualifies directly if its
 * instrument has a push button or wireless RF. Otherwise it can still qualify through the other
 * side when both instruments report wireless NL4 and the other side has a push button or RF. In
 * that indirect case, the "enabled" check also reads the binaural "BinauralBroadbandOnOff"
 * trimmer. The parameterless overloads take a snapshot and fill a Sideable only for the sides it
 * contains.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(new[] { typeof(IProgramChangeInfoSupport) }, IsSingleton = true)]
    public class ProgramChangeInfoSupport : IProgramChangeInfoSupport
    {
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;

        [ImportingConstructor]
        public ProgramChangeInfoSupport(Lazy<ITrimmerManager> trimmerManager, Lazy<IInstrumentSelectionManager> instrumentSelectionManager, Lazy<IFittingSupport> fittingSupport)
        {
            this.trimmerManager = trimmerManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.fittingSupport = fittingSupport;
        }


        public Sideable<bool> ProgramChangeEnabledBinaurally()
        {
            Sideable<bool> sideable = new Sideable<bool>();
            var instruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.fittingSupport.Value.SessionId);

            // Only sides present in the snapshot are assigned; a side without an instrument is
            // left unset.
            foreach (StrictSide side in instruments.StrictSides())
            {
                sideable.Assign(side, this.ProgramChangeEnabledBinaurally(instruments, side));
            }

            return sideable;
        }

        public bool ProgramChangeEnabledBinaurally(Sideable<InstrumentKey> instruments, StrictSide side)
        {
            // A push button or RF on this side is enough, whatever the trimmer value.
            if (this.HasPushButtonOrBLE(instruments.Value(side)))
            {
                return true;
            }
            
            // Example: left has a push button and right has neither, and both report NL4. For
            // right, this branch is taken, and the trimmer decides whether it is enabled.
            if (this.BothSidesHaveNearlink(instruments) && this.HasPushButtonOrBLE(instruments.Value(side.Flip())))
            {
                string trimmerPath = TrimmerPath.CreateBinaural(BusinessLogic.SystemPart.Hardware, "Binaural", "BinauralBroadbandOnOff");
                var paths = this.trimmerManager.Value.QueryTrimmerPaths(this.fittingSupport.Value.SessionId, trimmerPath);
                Trimmer trimmer = this.trimmerManager.Value.GetTrimmers(this.fittingSupport.Value.SessionId, paths).FirstOrDefault();
                if (trimmer != null)
                {
                    return PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer);
                }

                // If the trimmer cannot be found, program change through the other side counts as
                // disabled.
                return false;
            }

            return false;
        }

        public Sideable<bool> ProgramChangePossibleBinaurally()
        {
            Sideable<bool> sideable = new Sideable<bool>();
            var instruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.fittingSupport.Value.SessionId);

            foreach (StrictSide side in instruments.StrictSides())
            {
                sideable.Assign(side, this.ProgramChangePossibleBinaurally(instruments, side));
            }

            return sideable;
        }

        // Same side rules as ProgramChangeEnabledBinaurally but without the trimmer, so a side
        // that is enabled is always also possible.
        public bool ProgramChangePossibleBinaurally(Sideable<InstrumentKey> instruments, StrictSide side)
        {
            if (this.HasPushButtonOrBLE(instruments.Value(side)))
            {
                return true;
            }

            if (this.BothSidesHaveNearlink(instruments) && this.HasPushButtonOrBLE(instruments.Value(side.Flip())))
            {
                return true;
            }

            return false;
        }

        private bool HasPushButtonOrBLE(InstrumentKey instrument)
        {
            return InstrumentFeatures.HasAnyPushButton(instrument) || InstrumentFeatures.HasWirelessRF(instrument);
        }

        private bool BothSidesHaveNearlink(Sideable<InstrumentKey> instruments)
        {
            // With only one side fitted, the NL4 route is never available.
            if (instruments.HasBoth())
            {
                return instruments.AsEnumerable().All(instrument => InstrumentFeatures.HasWirelessNL4(instrument));
            }
            return false;
        }
    }
}
