/*
 * Preselects sides for wirelessly detected instruments, but does nothing and returns false once
 * any instrument already has a selected side. Full detection picks, for each side separately, the
 * one eligible instrument proposed for that side with the clearly highest side weight. Replacement
 * first tries to match instruments to the session's selection snapshot by serial number. Only if
 * that matches no side does it fall back to weighted picking among instruments flagged as
 * replacement candidates for the still-empty sides. Every actual assignment goes through
 * TryPreselectInstrument, which sets the side, checks the side's select command and rejects
 * instruments whose smart speaker module reports a side error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    [Export("Wireless", typeof(IPreselector), IsSingleton = false)]
    public class WirelessPreselector : IPreselector
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IInstrumentSelectionManager> selectionManager;

        [ImportingConstructor]
        public WirelessPreselector(Lazy<IFittingSupport> fittingSupport, Lazy<IInstrumentSelectionManager> selectionManager)
        {
            this.fittingSupport=fittingSupport;
            this.selectionManager=selectionManager;
        }

        public bool UpdatePreselection(IReadOnlyCollection<Utils.InstrumentData> instruments, bool fullDetection)
        {
            // Ends the call before any change when a single instrument already has a side, so an
            // existing selection is never overwritten.
            if (instruments.Any(hi => hi.SelectedSide != null))
            {
                return false;
            }

            return fullDetection ? this.PreselectInDetection(instruments) : this.PreselectInReplacement(instruments);
        }

        /// <summary>
        /// Preselects instruments with matching SN for each missing side of current session.
        /// </summary>
        /// <returns>A <see cref="Sideable{bool}"/> selection for missing side (<see langword="true"/>) or not preselected side (<see langword="false"/>).</returns>
        private Sideable<bool> PreselectMatchingSN(IReadOnlyCollection<Utils.InstrumentData> allDetectedInstruments, Sideable<InstrumentKey> sessionSelection)
        {
            var selectedSides = new Sideable<bool>();
            foreach (StrictSide side in sessionSelection.StrictSides())
            {
                // Select instruments matching SN.
                var instrumentsMatchingSerialNumber = allDetectedInstruments.Where(hi => sessionSelection.Any(si => si.SerialNumber == hi.SerialNumber || hi.DetectInfo.ReplacementCandidate.Value(side))).ToArray();

                Utils.InstrumentData? instrument = null;
                // With exactly one candidate, it is used only if its serial matches this side's
                // session serial and its proposed side is this side. Otherwise nothing is chosen.
                if (instrumentsMatchingSerialNumber.Length == 1)
                {
                    instrument = instrumentsMatchingSerialNumber.Where(hi => hi.SerialNumber == sessionSelection.Value(side).SerialNumber)
                        .Where(hi => hi.ProposedSide == side)
                        .SingleOrDefault();
                }
                else if (instrumentsMatchingSerialNumber.Length > 1)
                {
                    // Narrows to serial matches with no smart speaker module or a working one,
                    // proposed for this side.
                    var travellerFlagMatchingInstruments = instrumentsMatchingSerialNumber.Where(hi => sessionSelection.Any(x => x.SerialNumber == hi.SerialNumber))
                                                                                           .Where(hi => hi.DetectInfo.SmartSpeakerModuleData == null || hi.DetectInfo.SmartSpeakerModuleData.State.IsSmartSpeakerAttachedAndWorking())
                                                                                           .Where(hi => hi.ProposedSide == side)
                                                                                           .ToArray();
                    // Prefers the instrument with this side's exact serial. Otherwise
                    // SingleOrDefault gives null when none remain and throws when two or more
                    // remain.
                    instrument = travellerFlagMatchingInstruments.FirstOrDefault(x => x.SerialNumber == sessionSelection.Value(side).SerialNumber) ?? travellerFlagMatchingInstruments.SingleOrDefault();
                }

                // The side is marked true only when the instrument was actually assigned, so a
                // side with a rejected or missing instrument stays false.
                if (this.TryPreselectInstrument(instrument, side))
                {
                    selectedSides.Assign(side, true);
                }
            }

            return selectedSides;
        }

        private bool PreselectInReplacement(IReadOnlyCollection<Utils.InstrumentData> instruments)
        {
            Sideable<InstrumentKey> sessionSelection = this.selectionManager.Value.GetInstrumentSelectionSnapshot(this.fittingSupport.Value.SessionId);
            Sideable<bool> selected = this.PreselectMatchingSN(instruments, sessionSelection);

            // If any side matched by serial, the call returns here and the other side is not tried
            // through replacement candidates.
            if (selected.Any(x => x))
            {
                return true;
            }

            // Select not matching sides separately
            var notSelectedSides = sessionSelection.StrictSides().Where(s => !selected.Value(s)).ToArray();

            for (int i = 0; i < notSelectedSides.Length; i++)
            {
                StrictSide side = notSelectedSides[i];

                // Only instruments flagged as replacement candidates for this particular side
                // compete for it.
                IEnumerable<Utils.InstrumentData> matchingTravellerFlagInstruments = instruments.Where(hi => hi.DetectInfo.ReplacementCandidate.Value(side));

                var preselected = this.Preselect(matchingTravellerFlagInstruments, side);
                selected.Assign(side, preselected);
            }

            return selected.AsEnumerable().Any(x => x);
        }

        private bool PreselectInDetection(IReadOnlyCollection<Utils.InstrumentData> instruments)
        {
            // Both sides are evaluated before the results are combined. An instrument assigned
            // Left then has SelectedSide set and is filtered out of the Right pass.
            var selectedLeft = this.Preselect(instruments, StrictSide.Left);
            var selectedRight = this.Preselect(instruments, StrictSide.Right);

            return selectedLeft | selectedRight;
        }

        private bool Preselect(IEnumerable<Utils.InstrumentData> instruments, StrictSide side)
        {
            // An instrument is eligible when it is not legacy, is supported, has no side yet, is
            // proposed for this side and is not factory new. Any smart speaker module it has must
            // be working and on this physical side.
            var instrumentForSide = instruments.Where(hi => !hi.IsLegacy && hi.IsSupported)
                .Where(hi => !hi.SelectedSide.HasValue)
                .Where(hi => hi.ProposedSide == side)
                .Where(hi => !hi.IsFactoryNew)
                .Where(hi => hi.DetectInfo.SmartSpeakerModuleData == null || hi.DetectInfo.SmartSpeakerModuleData.State.IsSmartSpeakerAttachedAndWorking())
                .Where(hi => hi.DetectInfo.SmartSpeakerModuleData == null || hi.DetectInfo.SmartSpeakerModuleData.PhysicalSide == side)
                .OrderByDescending(i => i.SideWeight)
                .ToArray();

            // One candidate is taken directly. With several, the top one wins only if its weight
            // is strictly greater than the second's: weights 7 and 5 pick the first, while 5 and 5
            // pick none.
            var selectedInstrument = instrumentForSide.Length == 1
                                     || (instrumentForSide.Length > 1 && instrumentForSide[0].SideWeight > instrumentForSide[1].SideWeight)
                                         ? instrumentForSide[0]
                                         : null;

            return this.TryPreselectInstrument(selectedInstrument, side);
        }

        private bool TryPreselectInstrument(Utils.InstrumentData? instrument, StrictSide side)
        {
            // A missing smart speaker module makes the comparison null, which counts as no side
            // error. A null instrument returns false without any change.
            if (instrument != null && (instrument.DetectInfo.SmartSpeakerModuleData?.State.HasSideError()) != true)
            {
                instrument.SelectedSide = side;
                instrument.SelectCommand[side].IsChecked = true;
                return true;
            }

            return false;
        }
    }
}
