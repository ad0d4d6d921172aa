/*
 * Read-only snapshot of the interim measurement curves for each ear plus an optional completion
 * percentage. All seven values come from the internal constructor, and no property has a setter,
 * so a snapshot does not change after it is built. The null field initializers are always replaced
 * by the constructor arguments.
 */
using Gallavia.Audiometry;

namespace Gallavia.Speechmap
{
    class MeasurementProgress : IMeasurementProgress
    {
        /// <summary>
        /// Left ear measured LTASS.
        /// </summary>
        public ICurve left_ltass
        {
            get
            {
                return _left_ltass;
            }
        }
        /// <summary>
        /// Left ear measured 30th Percentile.
        /// </summary>
        public ICurve left_percentile30
        {
            get
            {
                return _left_percentile30;
            }
        }
        /// <summary>
        /// Left ear measured 99th Percentile.
        /// </summary>
        public ICurve left_percentile99
        {
            get
            {
                return _left_percentile99;
            }
        }
        /// <summary>
        /// Right ear measured LTASS.
        /// </summary>
        public ICurve right_ltass
        {
            get
            {
                return _right_ltass;
            }
        }
        /// <summary>
        /// Right ear 30th Percentile.
        /// </summary>
        public ICurve right_percentile30
        {
            get
            {
                return _right_percentile30;
            }
        }
        /// <summary>
        /// Right ear measured 99th Percentile.
        /// </summary>
        public ICurve right_percentile99
        {
            get
            {
                return _right_percentile99;
            }
        }
        /// <summary>
        /// Percentage done.
        /// </summary>
        public int? percentage
        {
            // The percentage is nullable and passed through unchanged, so a null argument stays
            // null; no range is checked here.
            get
            {
                return _percentage;
            }
        }


        #region private fields
        ICurve _left_ltass = null;
        ICurve _left_percentile30 = null;
        ICurve _left_percentile99 = null;
        ICurve _right_ltass = null;
        ICurve _right_percentile30 = null;
        ICurve _right_percentile99 = null;
        int? _percentage = null;
        #endregion

        #region constructors
        /// <summary>
        /// Arguments are stored in the order given: left curves first, then right curves, then the
        /// percentage. Swapping two curve arguments still compiles because they share the ICurve
        /// type, but the curves then end up under the wrong names.
        /// </summary>
        internal MeasurementProgress(
        ICurve left_ltass,
        ICurve left_percentile30,
        ICurve left_percentile99,
        ICurve right_ltass,
        ICurve right_percentile30,
        ICurve right_percentile99,
        int? percentage)
        {
            _left_ltass = left_ltass;
            _left_percentile30 = left_percentile30;
            _left_percentile99 = left_percentile99;
            _right_ltass = right_ltass;
            _right_percentile30 = right_percentile30;
            _right_percentile99 = right_percentile99;
            _percentage = percentage;
        }
        #endregion

    }
}
