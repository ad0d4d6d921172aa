/*
 * Builds the real-ear unaided gain curves for one ear of a fitting session from the auto-fit
 * manager's measured and predicted data. Each GetCurves call empties the shared Curves list, then
 * adds curves in a fixed order: an on-screen measured curve labelled with its measurement date, a
 * print-only measured curve, and a predicted curve. IsPrintGraph decides which of the two measured
 * curves can appear, so at most one of them is added. The filtering and update methods both
 * rebuild through GetCurves, so each query fetches the data from the managers again.
 */
namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ClientManager;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    internal class AudiometricReugCurvesDataProvider : ICurveDataProvider
    {
        private readonly string fittingSessionId;

        private readonly StrictSide side;

        /// <summary>
        /// The managers are wrapped in Lazy, so none of them is resolved until GetCurves first
        /// reads Value.
        /// </summary>
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;

        private readonly Lazy<IAutoFitManager> autoFitManager;

        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;

        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;

        private readonly GraphConfiguration configuration;

        public AudiometricReugCurvesDataProvider(StrictSide side,
                                                 string fittingSessionId,
                                                 GraphConfiguration configuration,
                                                 Lazy<IClinicalDataManager> clinicalDataManager,
                                                 Lazy<IAutoFitManager> autoFitManager,
                                                 Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
                                                 Lazy<ITemporarySessionManager> temporarySessionManager)
        {
            this.side = side;
            this.fittingSessionId = fittingSessionId;

            this.Curves = new List<Curve>();
            this.configuration = configuration;
            this.temporarySessionManager = temporarySessionManager;
            this.clinicalDataManager = clinicalDataManager;
            this.autoFitManager = autoFitManager;
            this.displayDateTimeProvider = displayDateTimeProvider;
        }

        public List<Curve> Curves { get; }

        /// <summary>
        /// The shared Curves list is cleared and refilled on each call.
        /// </summary>
        public IEnumerable<Curve> GetCurves()
        {
            this.Curves.Clear();
            var graphPoints = new List<GraphPoint>();

            // Value(this.side) picks this provider's ear from the per-side result; a null result
            // skips the on-screen measured curve.
            var measuredData = this.autoFitManager.Value.GetInitialReug(this.fittingSessionId).Value(this.side);

            //A retained measurement will always have at least 1 frequencies and 1 values, hence the Any check is valid.
            if (measuredData is not null
                && measuredData.Frequencies.Any()
                && measuredData.Values.Any()
                && !this.configuration.IsPrintGraph)
            {
                // Single throws when the AutoFitInitial owner has no active temporary session or
                // more than one, so the on-screen measured curve needs exactly one.
                var sessionId = this.temporarySessionManager.Value.GetActiveSessionIds(new[] { TemporarySessionOwner.CommonOwners.AutoFitInitial }).Single();
                var clientReugData = this.clinicalDataManager.Value.GetClientREUGData(sessionId, true).Value(this.side);
                // Only the modification date is taken from the client data; the plotted points
                // still come from measuredData.
                var measurementDataDate = clientReugData.Measured.ModificationDate;

                // Frequencies and Values are paired by index: frequencies 250 and 500 with values
                // 10 and 12 give points (250, 10) and (500, 12). Values needs at least as many
                // entries as Frequencies, or the lookup throws.
                graphPoints = measuredData.Frequencies.Select((t, i) => new GraphPoint(t, measuredData.Values[i])).ToList();

                // The label is passed as a delegate, so the date text is built by GetRemCurveLabel
                // when the curve asks for its label, not here.
                this.Curves.Add(new Curve(graphPoints, ToolTipResolver.GetRealEarDataToolTip("Reug", "Rem"), () => GetRemCurveLabel(measurementDataDate))
                {
                    CurveType = "Rem",
                    Side = this.side
                });

                graphPoints.Clear();
            }

            if (this.configuration.IsPrintGraph)
            {
                // Print graphs take their measured data from GetPrintReug and use a fixed label
                // key instead of the dated label.
                var reugMeasurement = this.autoFitManager.Value.GetPrintReug(this.fittingSessionId).Value(this.side);

                //A retained measurement will always have at least 1 frequencies and 1 values, hence the Any check is valid.
                if (reugMeasurement is not null && reugMeasurement.Frequencies.Any() && reugMeasurement.Values.Any())
                {
                    graphPoints = reugMeasurement.Frequencies.Select((t, i) => new GraphPoint(t, reugMeasurement.Values[i])).ToList();
                    this.Curves.Add(new Curve(graphPoints)
                    {
                        CurveType = "AutoFitUnaidedMeasured",
                        LabelKey = "String.AudiometricReug.CurveLabel.Rem",
                        Side = this.side
                    });

                    graphPoints.Clear();
                }
            }

            // The predicted curve is added in both screen and print modes and is checked only for
            // null, so an empty predicted set still adds a Predicted curve.
            var predictedData = this.autoFitManager.Value.GetPredictedReug(this.fittingSessionId).Value(this.side);
            if (predictedData is not null)
            {
                graphPoints.AddRange(predictedData.Frequencies.Select((t, i) => new GraphPoint(t, predictedData.Values[i])));
                this.Curves.Add(new Curve(graphPoints, ToolTipResolver.GetRealEarDataToolTip("Reug", "Predicted"))
                {
                    CurveType = "Predicted",
                    LabelKey = "String.AudiometricReug.CurveLabel.Predicted",
                    Side = this.side
                });
            }

            return this.Curves;
        }

        public IEnumerable<Curve> GetCurves(string[] curveIds)
        {
            // Where is deferred, so the filter runs over the shared Curves list only when
            // enumerated; a GetCurves call in between changes what it yields.
            return this.GetCurves().Where(curve => curveIds.Contains(curve.CurveType));
        }

        public CurvesUpdateResult UpdateCurves(string[] updatedCurves, Curve[] curves)
        {
            foreach (var newCurve in this.GetCurves())
            {
                // Existing curves are matched by CurveType: a type missing from curves is skipped,
                // and SingleOrDefault throws if curves holds two curves of the same type.
                curves.SingleOrDefault(curve => curve.CurveType == newCurve.CurveType)?.Update(newCurve);
            }

            return new CurvesUpdateResult();
        }

        public void UpdateSelectedRange(Curve[] curvesToUpdate)
        {
        }  

        private string GetRemCurveLabel(DateTime measurmentDataDate)
        {
            // The localized format string is looked up on each call, and the date, shortened by
            // the display provider, is inserted into it.
            var baseLabel = "String.AudiometricReug.CurveLabel.Rem.Format(MeasurmentDate)".GetString();
            return string.Format(CultureInfo.InvariantCulture, baseLabel, this.displayDateTimeProvider.Value.ToShortDateString(measurmentDataDate, false));
        }
    }
}
