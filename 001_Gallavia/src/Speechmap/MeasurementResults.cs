using System.Linq;
using Gallavia.Audiometry;

namespace Gallavia.Speechmap
{
    /// <summary>
    /// Datastructure for the results returned by speechmap measurements. This is returned when you invoke the Measure or Measure_async methods in the Connection class.
    /// </summary>
    class MeasurementResults: IMeasurementResults
    {
        /// <summary>
        /// Left ear target recommendation for the input ISS.
        /// </summary>
        public ICurve left_targets
        {
            get
            {
                return _left_targets;
            }
        }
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
        /// Left ear Aided SII computed from LTASS and measured Aided hearing thresholds. Note 33dB reduction is applied to compute unaided SII. Values between 0-1.
        /// </summary>
        public double? left_aidedsii
        {
            get
            {
                return _left_aidedsii;
            }
        }
        /// <summary>
        /// Left ear Unaided SII computed from LTASS and measured hearing thresholds. Note 33dB reduction for non obstructive plus measured best aided thresholds for other conditions. Values between 0-1.
        /// </summary>
        public double? left_unaidedsii
        {
            get
            {
                return _left_unaidedsii;
            }
        }
        /// <summary>
        /// Right ear target recommendation for the input ISTS.
        /// </summary>
        public ICurve right_targets
        {
            get
            {
                return _right_targets;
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
        /// Right ear Aided SII computed from LTASS and measured Aided hearing thresholds. Note 33dB reduction is applied to compute unaided SII. Values between 0-1.
        /// </summary>
        public double? right_aidedsii
        {
            get
            {
                return _right_aidedsii;
            }
        }
        /// <summary>
        /// Right ear Unaided SII computed from LTASS and measured hearing thresholds. Note 33dB reduction for non obstructive plus measured best aided thresholds for other conditions. Values between 0-1.
        /// </summary>
        public double? right_unaidedsii
        {
            get
            {
                return _right_unaidedsii;
            }
        }

        #region private fields
        ICurve _left_targets = null;
        ICurve _left_ltass = null;
        ICurve _left_percentile30 = null;
        ICurve _left_percentile99 = null;
        double? _left_aidedsii = null;
        double? _left_unaidedsii = null;
        ICurve _right_targets = null;
        ICurve _right_ltass = null;
        ICurve _right_percentile30 = null;
        ICurve _right_percentile99 = null;
        double? _right_aidedsii = null;
        double? _right_unaidedsii = null;
        #endregion

        #region constructors
        /// <summary>
        /// The argument order matters: the left-ear values come first, then the right-ear values in
        /// the same order. Swapping two arguments of the same type compiles without error.
        /// </summary>
        internal MeasurementResults(
        ICurve left_targets,
        ICurve left_ltass,
        ICurve left_percentile30,
        ICurve left_percentile99,
        double? left_aidedsii,
        double? left_unaidedsii,
        ICurve right_targets,
        ICurve right_ltass,
        ICurve right_percentile30,
        ICurve right_percentile99,
        double? right_aidedsii,
        double? right_unaidedsii)
        {
            _left_targets = left_targets;
            _left_ltass = left_ltass;
            _left_percentile30 = left_percentile30;
            _left_percentile99 = left_percentile99;
            _left_aidedsii = left_aidedsii;
            _left_unaidedsii = left_unaidedsii;
            _right_targets = right_targets;
            _right_ltass = right_ltass;
            _right_percentile30 = right_percentile30;
            _right_percentile99 = right_percentile99;
            _right_aidedsii = right_aidedsii;
            _right_unaidedsii = right_unaidedsii;
        }
        #endregion
    }
}
