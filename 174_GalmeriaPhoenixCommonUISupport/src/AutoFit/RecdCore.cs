/*
 * Loads the client's latest real-ear measurement data from the office client manager, either from
 * any module or from the chosen REM module. The module-based path first asks the module resolver
 * to select a module when none is selected yet.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class RecdCore
    {
        private readonly Lazy<IAutoFitModuleResolver> moduleResolver;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IOfficeClientManager> officeClientManager;

        public RecdCore(Lazy<IAutoFitModuleResolver> moduleResolver, Lazy<IFittingSupport> fittingSupport, Lazy<IOfficeClientManager> officeClientManager)
        {
            this.moduleResolver = moduleResolver;
            this.fittingSupport = fittingSupport;
            this.officeClientManager = officeClientManager;
        }

        public Sideable<OfficeRealEarMeasurement> GetLatestRemDataBySelectedModule(bool isStandalone)
        {
            if (moduleResolver.Value.SelectedRemModule == null)
            {
                // The command ids passed here are the ones the module selection view model uses
                // for confirming and cancelling. Resolving runs only while nothing is selected, so
                // a choice once made is reused by later calls.
                moduleResolver.Value.ResolveModuleName(fittingSupport.Value.Connection, "SetModuleId", "CancelAutoFitRemModuleSelection", isStandalone);
            }

            // If no module is selected after resolving, for example because the dialog was
            // cancelled, SelectedRemModule stays null and no data is returned. The module id is
            // converted to an int for the lookup.
            if (moduleResolver.Value.SelectedRemModule == null)
            {
                return null;
            }
            var remData = this.officeClientManager.Value.LoadLatestRemDataByModuleId(fittingSupport.Value.ClientId, Convert.ToInt32(moduleResolver.Value.SelectedRemModule.ModuleId));

            // A null result from the manager gives null rather than an exception.
            return remData?.MeasurementData;
        }

        public Sideable<OfficeRealEarMeasurement> GetLatestRemData()
        {
            // No module is resolved here; whichever latest REM record the manager returns for the
            // client is used.
            var remData = this.officeClientManager.Value.LoadLatestRemData(fittingSupport.Value.ClientId);

            return remData?.MeasurementData;
        }
    }
}
