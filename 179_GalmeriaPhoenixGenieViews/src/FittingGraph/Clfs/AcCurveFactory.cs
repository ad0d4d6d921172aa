/*
 * Creates air-conduction curves for the CLFS audiogram-style graph. It selects only the Ac
 * spectrum, tags the curves with a fixed curve type, and marks every point "Unmasked".
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Verifit;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.Clfs
{
    /// <summary>
    /// Curve type factory for Air conduction curve graphs.
    /// </summary>
    public class AcCurveFactory : ClfsAudiogramCurveFactory
    {
        public override VerifitSpectrumType[] Source { get; } = { VerifitSpectrumType.Ac };
        public override UiCurveType CurveType { get; } = UiCurveType.ClfsEarSimulatorAcDynamic2Ch;

        public AcCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve) : base(locale, configuration, canAddCurve)
        {

        }

        /// <summary>
        /// Keeps the base point as built and only overrides its marker name, so every point in
        /// these curves carries the same marker.
        /// </summary>
        protected override GraphPoint CreateGraphPoint(Spectrum input, double frequency)
        {
            var graphPoint = base.CreateGraphPoint(input, frequency);
            graphPoint.MarkerName = "Unmasked";
            return graphPoint;
        }
    }
}
