/*
 * Decides whether graph data exists for a Verifit print report. It reads the current session's
 * print data and answers true when that side's instrument entry has a non-null Style.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.Composition;
using StrictSide = Galmeria.Phoenix.StrictSide;

namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
    [Export(typeof(HasVerifitPrintReportStrategy), IsSingleton = false)]
    public class HasVerifitPrintReportStrategy : ICanGetGraphDataStrategy
    {
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IFittingSupport> fittingSupport;

        [ImportingConstructor]
        public HasVerifitPrintReportStrategy(Lazy<IFittingSupport> fittingSupport, Lazy<IClfsManager> clfsManager)
        {
            this.clfsManager = clfsManager;
            this.fittingSupport = fittingSupport;
        }

        #region Implementation of ICanGetGraphDataStrategy

        /// <summary>
        /// Each null-conditional step turns a missing print report, missing instrument data or
        /// missing side entry into false rather than an exception.
        /// </summary>
        public bool CanGetGraphData(StrictSide side) =>
            clfsManager.Value.GetPrintData(fittingSupport.Value.SessionId)?.InstrumentData?.Value(side)?.Style != null;

        #endregion Implementation of ICanGetGraphDataStrategy

        [ImportingFactory]
        public delegate HasVerifitPrintReportStrategy Factory();
    }
}
