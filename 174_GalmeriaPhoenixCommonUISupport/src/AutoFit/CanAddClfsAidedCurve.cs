/*
 * Widens the base rule for CLFS measurements: while the CLFS manager reports a running measurement
 * for this session and side, every curve may be added. The measuring state is read at most once
 * until Invalidate clears the cache.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI.Support.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class CanAddClfsAidedCurve : CanAddAidedCurve
    {
        private readonly IClfsManager clfsManager;
        private readonly string fittingSessionId;
        private readonly StrictSide side;

        /// <summary>
        /// Null means not yet asked; Invalidate resets it to null so the next check queries the
        /// manager again.
        /// </summary>
        private bool? isMeasuringCache;

        public CanAddClfsAidedCurve(IEnumerable<double> inputLevels, IEnumerable<SpeechmappingCurveTypeId> curveTypes, string fittingSessionId, IClfsManager clfsManager, StrictSide side)
            : base(inputLevels, curveTypes)
        {
            this.clfsManager = clfsManager;
            this.fittingSessionId = fittingSessionId;
            this.side = side;
        }

        public override bool CanAddCurve(double inputLevel, UiCurveType type)
        {
            // The manager is queried only when the base rule rejects the curve, because || stops
            // as soon as the base check returns true.
            return base.CanAddCurve(inputLevel, type) || IsMeasuring();
        }

        public void Invalidate()
        {
            isMeasuringCache = null;
        }

        protected bool IsMeasuring()
        {
            // The first call after construction or Invalidate stores the manager's answer; later
            // calls reuse it.
            if (!isMeasuringCache.HasValue)
            {
                isMeasuringCache = clfsManager.IsMeasuring(fittingSessionId, side);
            }

            return isMeasuringCache.Value;
        }
    }
}
