/*
 * Specializes the client report view model. The constructor turns on OSPL90, CROS support and ACT
 * display before any initialization, and Initialize prepares CROS report data once the base
 * initialization has finished.
 */
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.CommonUI;
using System;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.ClientReport
{
    [Export(typeof(ClientReportGenieViewModel))]
    public class ClientReportGenieViewModel : ClientReportViewModel
    {
        [ImportingConstructor]
        public ClientReportGenieViewModel(
            IViewModelSupport viewModelSupport, 
            Lazy<ITemporarySessionManager> temporarySessionManager,
            ClientReportData.Factory clientReportDataFactory)
            : base(viewModelSupport, temporarySessionManager, clientReportDataFactory)
        {
            ShowOSPL90 = true;
            SupportCros = true;
            ShowAct = true;
        }

        public override void Initialize(object state, string locale)
        {
            // Runs before InitializeCros so that the CROS setup acts on Data after the base has
            // initialized it.
            base.Initialize(state, locale);

            Data.InitializeCros();
        }
    }
}
