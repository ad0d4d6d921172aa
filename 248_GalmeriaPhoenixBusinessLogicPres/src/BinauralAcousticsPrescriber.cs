using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Aligns left and right domes or vents when both ears use the same style and their gain
    /// targets are close enough. Both methods write into the option objects they are given and
    /// return nothing, so callers see the result only through those objects.
    /// </summary>
    internal class BinauralAcousticsPrescriber
    {
        private readonly IQueryHipcModel hipcModelService;
        /// <summary>
        /// Lazy, so the targets are evaluated only when every cheaper check has passed and a sync
        /// decision is actually needed.
        /// </summary>
        private readonly Lazy<Sideable<Target>> ventTargets;

        public BinauralAcousticsPrescriber(Lazy<Sideable<Target>> ventTargets, IQueryHipcModel hipcModelService)
        {
            this.ventTargets = ventTargets;
            this.hipcModelService = hipcModelService;
        }

        public void PrescribeEarpieces(Sideable<InstrumentSelectionData> instrumentSelections, Sideable<AcousticOption> prescribedEarpieces)
        {
            //  If we are not working with both sides and the instrument selection - it is not a midi binaural - return.
            if (!instrumentSelections.HasBoth())
            {
                return;
            }

            // Determine if the instruments are same style, if not, return.
            if (instrumentSelections.Left.InstrumentKey.Style() != instrumentSelections.Right.InstrumentKey.Style())
            {
                return;
            }

            //   If the Earpiece selection for the left and right ear don't match continue.
            if (prescribedEarpieces.Left.Value == prescribedEarpieces.Right.Value)
            {
                return;
            }

            // If the left or right ear don't have a dome, return.
            if (!prescribedEarpieces.Left.IsDome(hipcModelService, instrumentSelections.Left.InstrumentKey) ||
                !prescribedEarpieces.Right.IsDome(hipcModelService, instrumentSelections.Right.InstrumentKey))
            {
                return;
            }

            // Determine if the adaptions acoustics are close enough that we should synchronize earpieces.
            if (!ShouldSynchronizeAcoustics())
            {
                return;
            }

            // Reached only when both sides are domes that differ and the targets pass the
            // tolerance and crossing test.
            SyncronizeDomes(prescribedEarpieces);
        }

        public void PrescribeVent(Sideable<InstrumentSelectionData> instrumentSelections, Sideable<AcousticOption> vents, Sideable<AcousticOption> earpieces)
        {
            //If we are not working with both sides and the instrument selection - it is not a midi binaural - return.
            if (!instrumentSelections.HasBoth())
            {
                return;
            }

            //If one side has an earpiece and the other does not return early.
            if (earpieces.Left == null && earpieces.Right != null || earpieces.Left != null && earpieces.Right == null)
            {
                return;
            }

            //if the two sides have different selected earpieces, return early.
            if (earpieces.Left != null && earpieces.Right != null && earpieces.Left.Value != earpieces.Right.Value)
            {
                return;
            }

            // Earpieces are the same or no earpieces selected, continue

            //if either side has no selected vent, return early.
            if (vents.Left == null || vents.Right == null)
            {
                return;
            }

            //if the two sides have the same selected vent, return early.
            if (vents.Left.Value == vents.Right.Value)
            {
                return;
            }

            // Determine if the adaptions acoustics are close enough that we should synchronize vents.
            if (!ShouldSynchronizeAcoustics())
            {
                return;
            }

            // Vents are compared by equivalent diameter and not by name, because vent values have
            // no fixed order list like the domes do.
            SyncronizeVents(vents, instrumentSelections);
        }

        private static void SyncronizeDomes(Sideable<AcousticOption> domes)
        {
            // The order runs from most closed to most open. The side whose dome sits earlier in
            // the list wins, so sync always moves toward the more closed dome.
            var listwin = new List<string> { "HIPC.Earpiece.PowerDome", "HIPC.Earpiece.BassDomeSingleVented", "HIPC.Earpiece.BassDomeDoubleVented", "HIPC.Earpiece.PerceivedOpenDome", "HIPC.Earpiece.OpenDome" };
            var leftindex = listwin.IndexOf(domes.Left.Value);
            var rightindex = listwin.IndexOf(domes.Right.Value);

            // IndexOf returns -1 for a value not in the list, which makes that side count as the
            // most closed and pulls the other side onto it. With equal indices the right side's
            // value is copied to the left.
            if (leftindex < rightindex)
            {
                domes.Right.Value = domes.Left.Value;
            }
            else
            {
                domes.Left.Value = domes.Right.Value;
            }
        }

        private void SyncronizeVents(Sideable<AcousticOption> vents, Sideable<InstrumentSelectionData> instrumentSelections)
        {
            //equivalent diameter calculation and comparison
            double eqleft = instrumentSelections.Left.InstrumentKey.GetEquivalentDiameter(hipcModelService, vents.Left.Value);
            double eqright = instrumentSelections.Right.InstrumentKey.GetEquivalentDiameter(hipcModelService, vents.Right.Value);
            // The smaller equivalent diameter wins. For example, 1.0 against 2.0 copies the left
            // vent to the right, and a tie copies the right vent to the left.
            if (eqleft < eqright)
            {
                vents.Right.Value = vents.Left.Value;
            }
            else
            {
                vents.Left.Value = vents.Right.Value;
            }
        }

        private bool ShouldSynchronizeAcoustics()
        {
            //Max Acoustics difference (in dB) determining if it will be possible to synchronize acoustics
            double[] frequency = new double[] { 250, 500, 1000, 2000, 3000, 4000 };
            // Never sync with more than 6dB difference up to 3000Hz and 14dB at 4000Hz;
            var toleranceArray = new double[] { 6, 6, 6, 6, 6, 14 };

            //calculate left gain with processed IGtarget(ventTargets) values to see whether synchronization is possible
            var leftCake = new Spectrum { Frequencies = this.ventTargets.Value.Left.Frequencies, Values = this.ventTargets.Value.Left.Gain[0] };
            // Only the first gain curve, Gain[0], is compared. Both sides are resampled to the six
            // frequencies above so the values can be subtracted point by point.
            var leftCakeFreqs = leftCake.ToFrequencies(frequency);

            var rightCake = new Spectrum { Frequencies = this.ventTargets.Value.Right.Frequencies, Values = this.ventTargets.Value.Right.Gain[0] };
            var rightCakeFreqs = rightCake.ToFrequencies(frequency);
            var differenceDoubles = leftCakeFreqs.Values.Subtract(rightCakeFreqs.Values);

            // This ensures that the difference is not more than 6-14dB.
            var differenceMoreThanTolerance = differenceDoubles.Where((t, i) => Math.Abs(t) > toleranceArray[i]);
            // A single frequency beyond its tolerance blocks syncing. For example, a 7 dB gap at
            // 1000 Hz fails, while a 13 dB gap at 4000 Hz passes.
            if (differenceMoreThanTolerance.Any())
            {
                return false;
            }

            //If difference is always negative (<0) or always positive (>0), we will not synchronize acoustics
            var diffIsNegative = differenceDoubles.All(x => x < 0);
            var diffIsPositive = differenceDoubles.All(x => x > 0);

            // Syncing is allowed only if the curves cross or touch, meaning at least one
            // difference is zero or the differences change sign. If one ear is louder at every
            // frequency, the ears keep separate acoustics.
            if (diffIsPositive || diffIsNegative)
            {
                return false;
            }
            return true;
        }
    }
}
