using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using ToBeTranslated.Phoenix1.Core;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.Clfs
{
    /// <summary>
    /// Base class for the Clfs area curves.
    /// </summary>
    /// <seealso cref="ClfsCurveFactory" />
    public abstract class ClfsAreaCurveFactory : ClfsCurveFactory
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ClfsAreaCurveFactory"/> class.
        /// </summary>
        /// <param name="locale">The locale.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="canAddCurve"></param>
        protected ClfsAreaCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve)
            : base(locale, configuration, canAddCurve)
        {
        }

        #endregion

        /// <summary>
        /// Gets the curves.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="selectedRange"></param>
        /// <returns>Collection of curves.</returns>
        /// <exception cref="InvalidOperationException">Not possible to create area from defined source curves</exception>
        public override IEnumerable<Curve> GetCurves(VerifitMeasurementResult[] input, PhoenixRange selectedRange)
        {
            // Null or empty input gives no curves and never reaches the Source length check, so no
            // exception is thrown then.
            if (input.IsNullOrEmpty())
            {
                return Enumerable.Empty<Curve>();
            }

            // Area curves are added in input order; each one's Z comes from its measurement slot,
            // not from its position.
            var clfsCurves = new Collection<Curve>();
            AddAreaCurves(input, clfsCurves);

            return clfsCurves;
        }

        /// <summary>
        /// Adds the banana curve for a specific range'
        /// </summary>
        /// <param name="lower">The lower spectrum.</param>
        /// <param name="upper">The upper spectrum.</param>
        /// <param name="curves">The curves.</param>
        /// <param name="inputLevelKey"></param>
        /// <param name="slot"></param>
        private void AddBananaCurve(VerifitSpectrum lower, VerifitSpectrum upper, ICollection<Curve> curves, string inputLevelKey, int slot)
        {
            var resolveLabel = ResolveLabel(CurveType, inputLevelKey);

            // The first matching spectrum becomes the lower edge and the second the upper, in
            // measurement order rather than Source order.
            var areaCurve = new AreaCurve(ToGraphPoints(lower), ToGraphPoints(upper),
                ResolveToolTip(CurveType, inputLevelKey),
                resolveLabel)
            {
                DisplayOnLegend = DisplayOnLegend,
                CurveType = CurveType.ToString(),
                Z = slot
            };

            curves.Add(areaCurve);
        }

        /// <summary>
        /// Adds the area curves.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="clfsCurves">The curves.</param>
        /// <exception cref="InvalidOperationException">Not possible to create area from defined source curves</exception>
        private void AddAreaCurves<T>(T[] input, ICollection<Curve> clfsCurves)
            where T : VerifitMeasurementResult
        {
            // An area needs two bounding spectra; only Source[0] and Source[1] are used, and any
            // further entries are ignored.
            if (Source.Length < 2)
            {
                throw new InvalidOperationException("Not possible to create area from defined source curves.");
            }

            foreach (var measurementResult in input)
            {
                var spectra = measurementResult.Measurements.ToList().
                    Where(c => c.SpectrumType == Source[0] || c.SpectrumType == Source[1]).ToArray();

                // Skips results missing either spectrum or holding duplicates of a type, e.g. two
                // Source[0] spectra and one Source[1] give 3 and are skipped.
                if (spectra.Length != 2)
                {
                    continue;
                }

                var inputLevel = measurementResult.InputLevelKey.ToValue();
                // The subclass and the injected check decide per input level and spectrum types
                // whether this area is shown.
                if (!CanAddCurve(inputLevel, spectra.Select(c => c.SpectrumType)))
                {
                    continue;
                }
                AddBananaCurve(spectra[0], spectra[1], clfsCurves, measurementResult.InputLevelKey, measurementResult.Slot);
            }
        }
    }
}
