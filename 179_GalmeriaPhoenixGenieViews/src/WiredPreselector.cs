/*
 * Preselects the side of instruments found over wired communication, where channel "0" means left
 * and channel "1" means right. With full detection, every instrument is assigned the side its
 * channel maps to. Otherwise, only the sides present in the session's selection snapshot are
 * filled, each from the instrument on the matching channel. The result tells whether any
 * instrument's side changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    [Export("Wired", typeof(IPreselector), IsSingleton = false)]
    public class WiredPreselector : IPreselector
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IInstrumentSelectionManager> selectionManager;
        /// <summary>
        /// Maps between wired channel strings and sides. ToSide rejects any channel other than the
        /// two constants.
        /// </summary>
        private static class WiredPorts
        {
            private const string Left = "0";
            private const string Right = "1";

            public static string ToPort(StrictSide side) => side == StrictSide.Left ? Left : Right;

            public static StrictSide ToSide(string port)
            {
                switch (port)
                {
                    case Left: return StrictSide.Left;
                    case Right: return StrictSide.Right;
                    // Thrown from inside the detection loop, so instruments handled before the bad
                    // channel keep their new sides.
                    default: throw new ArgumentOutOfRangeException($"Wired communication does not support '{port}' port.");
                }
            }
        }

        [ImportingConstructor]
        public WiredPreselector(Lazy<IFittingSupport> fittingSupport, Lazy<IInstrumentSelectionManager> selectionManager)
        {
            this.fittingSupport=fittingSupport;
            this.selectionManager=selectionManager;
        }

        public bool UpdatePreselection(IReadOnlyCollection<Utils.InstrumentData> instruments, bool fullDetection)
        {
            ValidateInstrumentsQuantity(instruments);

            return fullDetection ? PreselectInDetection(instruments) : this.PreselectInReplacement(instruments);
        }

        private static bool PreselectInDetection(IEnumerable<Utils.InstrumentData> instruments)
        {
            var changes = false;
            foreach (Utils.InstrumentData instrument in instruments)
            {
                StrictSide side = WiredPorts.ToSide(instrument.CommunicationChannel);
                // Reports a change only if the side actually differs, for example an instrument on
                // "0" already set to Left. IsChecked is still set true either way.
                changes |= instrument.SelectedSide != side;
                instrument.SelectedSide = side;
                instrument.SelectCommand[side].IsChecked = true;
            }

            return changes;
        }

        private bool PreselectInReplacement(IReadOnlyCollection<Utils.InstrumentData> instruments)
        {
            // The session's current left/right selection decides which sides are considered. A
            // side absent from the snapshot is left untouched.
            Sideable<InstrumentKey> sessionSelection = this.selectionManager.Value.GetInstrumentSelectionSnapshot(this.fittingSupport.Value.SessionId);

            bool changes = false;
            foreach (var side in sessionSelection.StrictSides())
            {
                string port = WiredPorts.ToPort(side);
                // Takes the first instrument on the side's channel. A side with no instrument on
                // its channel is skipped without error.
                Utils.InstrumentData? instrument = instruments.FirstOrDefault(x => x.CommunicationChannel.Equals(port));

                if (instrument != null)
                {
                    changes |= instrument.SelectedSide != side;
                    instrument.SelectedSide = side;
                    instrument.SelectCommand[side].IsChecked = true;
                }
            }

            return changes;
        }

        private static void ValidateInstrumentsQuantity(IReadOnlyCollection<Utils.InstrumentData> instruments)
        {
            // Up to two instruments are accepted. A third makes the call throw before any
            // instrument is modified.
            if (instruments.Count > 2)
            {
                throw new InvalidOperationException("Cannot preselect more than 2 instruments using wired communication.");
            }
        }
    }
}
