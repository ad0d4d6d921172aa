/*
 * Holds the five adaptation manager trimmers of one side, each of which may be null.
 * ExtractTrimmers picks a side's trimmers out of results for both sides by their RingId and second
 * path parts. MergeWith overlays a partial result, in which null means "not changed", onto a full
 * set.
 */
namespace Galmeria.Phoenix.GenieViews.BasicFittingControls
{
    using System.Collections.Generic;
    using System.Linq;

    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

    public class AdaptationManagerTrimmers
    {
        public Trimmer AdaptationManualStep { get; set; }

        public Trimmer AdaptationMode { get; set; }

        public Trimmer StartStep { get; set; }

        public Trimmer EndStep { get; set; }

        public MatrixTrimmer Progress { get; set; }

        public static AdaptationManagerTrimmers ExtractTrimmers(StrictSide side, IEnumerable<Trimmer> simpleTrimmers, IEnumerable<MatrixTrimmer> matrixTrimmers)
        {
            // A trimmer belongs to the side when its RingId part equals the side's name.
            var simpleTrimmersForSide = simpleTrimmers != null ? simpleTrimmers.Where(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.RingId) == side.ToString()).ToArray() : null;
            var matrixTrimmersForSide = matrixTrimmers != null ? matrixTrimmers.Where(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.RingId) == side.ToString()).ToArray() : null;
            var adaptationManagerTrimmers = new AdaptationManagerTrimmers();

            // When both inputs are null, every property stays null and the caller treats that as
            // having no trimmers.
            if (simpleTrimmersForSide != null || matrixTrimmersForSide != null)
            {
                adaptationManagerTrimmers.AdaptationManualStep = AdaptationManagerTrimmers.ExtractTrimmer(simpleTrimmersForSide, "ManualStep");
                adaptationManagerTrimmers.AdaptationMode = AdaptationManagerTrimmers.ExtractTrimmer(simpleTrimmersForSide, "Mode");
                adaptationManagerTrimmers.StartStep = AdaptationManagerTrimmers.ExtractTrimmer(simpleTrimmersForSide, "StartStep");
                adaptationManagerTrimmers.EndStep = AdaptationManagerTrimmers.ExtractTrimmer(simpleTrimmersForSide, "EndStep");

                adaptationManagerTrimmers.Progress = AdaptationManagerTrimmers.ExtractTrimmer(matrixTrimmersForSide, "Progress");
            }

            return adaptationManagerTrimmers;
        }

        private static Trimmer ExtractTrimmer(IEnumerable<Trimmer> trimmers, string trimmerName)
        {
            if (trimmers == null)
            {
                return null;
            }

            // SingleOrDefault throws if two trimmers of this side share the name, and returns null
            // if none does.
            return trimmers.SingleOrDefault(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.Second) == trimmerName);
        }

        private static MatrixTrimmer ExtractTrimmer(IEnumerable<MatrixTrimmer> trimmers, string trimmerName)
        {
            if (trimmers == null)
            {
                return null;
            }

            return trimmers.SingleOrDefault(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.Second) == trimmerName);
        }

        /// <summary>
        /// Each non-null property replaces the stored one and null leaves it unchanged, so a stored
        /// trimmer is never cleared. The argument itself must not be null.
        /// </summary>
        public void MergeWith(AdaptationManagerTrimmers trimmers)
        {
            if (trimmers.AdaptationManualStep != null)
            {
                this.AdaptationManualStep = trimmers.AdaptationManualStep;
            }

            if (trimmers.AdaptationMode != null)
            {
                this.AdaptationMode = trimmers.AdaptationMode;
            }

            if (trimmers.EndStep != null)
            {
                this.EndStep = trimmers.EndStep;
            }

            if (trimmers.Progress != null)
            {
                this.Progress = trimmers.Progress;
            }

            if (trimmers.StartStep != null)
            {
                this.StartStep = trimmers.StartStep;
            }
        }
    }
}
