/*
 * Base for turning AutoFit response curves into graph curves for printing. Subclasses give the
 * source curve type to keep, the UI type to stamp on each curve, and how labels are worded.
 * GetCurves filters by exact curve type and skips empty spectra. It converts each spectrum into
 * paired frequency and value points, and sets side, input level and the marker flag on each curve.
 * Results are produced lazily.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public abstract class AutoFitPrintCurvesFactory
    {
        public abstract CurveType SourceCurveTypes { get; }
        
        public abstract UiCurveType UiCurveType { get; }
        protected abstract string GetCurveLabel(int inputLevel, string locale = null);

        public virtual bool DisplayMarkers => false;

        protected string Locale { get; }

        protected AutoFitPrintCurvesFactory(string locale)
        {
            Locale = locale;
        }

        public virtual IEnumerable<Curve> GetCurves(AutoFitPrintCurve[] responseCurves)
        {
            // The test is exact equality, so a curve whose type only contains SourceCurveTypes as
            // part of a combined value is not kept.
            var focusedEnumerable = responseCurves.Where(x => x.CurveType == SourceCurveTypes);

            foreach (var curve in focusedEnumerable)
            {
                if (curve.Spectrum != null && curve.Spectrum.Frequencies.Length != 0)
                {
                    var graphPoints = ToCurvePoints(curve.Spectrum);
                    // The input level is captured in a local so the label lambda, which runs
                    // later, gets this curve's level.
                    var inputLevel = curve.InputLevel;
                    // The label is not computed here. The lambda calls GetCurveLabel only when the
                    // label is requested. The input level is also used as Z.
                    yield return new Curve(graphPoints, null, () => GetCurveLabel(inputLevel))
                    {
                        CurveType = UiCurveType.ToString(),
                        Side = curve.Side,
                        Z = inputLevel,
                        DisplayMarkers = DisplayMarkers
                    };
                }
            }
        }

        protected static IEnumerable<GraphPoint> ToCurvePoints(Spectrum spectrum)
        {
            // Points are paired by index, so Values must be at least as long as Frequencies.
            // Otherwise building the points fails with an index error.
            return spectrum.Frequencies.Select((t, i) => new GraphPoint(t, spectrum.Values[i]));
        }
    }
}
