/*
 * Decides whether graph data exists for an AutoFit print report. For a side, it fetches the
 * current session's AutoFit print data for the REM procedure fixed at creation. It answers true
 * when that side's entry has a non-null Style. The REM procedure is passed in through the Factory
 * delegate.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.Composition;
using StrictSide = Galmeria.Phoenix.StrictSide;

namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
    [Export(typeof(HasAutoFitPrintReportStrategy), IsSingleton = false)]
    public class HasAutoFitPrintReportStrategy : ICanGetGraphDataStrategy
    {
        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        /// <summary>
        /// Set in the constructor and not reassigned anywhere in this class.
        /// </summary>
        private RemProcedure remProcedure;

        [ImportingConstructor]
        public HasAutoFitPrintReportStrategy(RemProcedure remProcedure, Lazy<IFittingSupport> fittingSupport,
            Lazy<IAutoFitManager> autoFitManager)
        {
            this.remProcedure = remProcedure;
            this.autoFitManager = autoFitManager;
            this.fittingSupport = fittingSupport;
        }

        #region Implementation of ICanGetGraphDataStrategy

        public bool CanGetGraphData(StrictSide side)
        {
            // The print data is fetched again on each call; nothing is cached between sides or
            // calls.
            return autoFitManager.Value.GetAutoFitPrintData(fittingSupport.Value.SessionId, remProcedure).Value(side)
                .Style != null;
        }

        #endregion Implementation of ICanGetGraphDataStrategy

        [ImportingFactory]
        public delegate HasAutoFitPrintReportStrategy Factory(RemProcedure remProcedure);
    }
}
