/*
 * Starts the remote assistance module. It first reports a module identify change under this
 * module's feature key, then starts the before-the-visit flow.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;
using Syrora.OneApp.Module.Contracts.RemoteAssistance;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Navigation
{
    public sealed class RemoteAssistanceFacade : IRemoteAssistanceFacade
    {
        private readonly IBeforeTheVisitFlow _beforeTheVisitFlow;
        private readonly IModuleIdentifyChangeNotifier _moduleIdentifyChangeNotifier;
        /// <summary>
        /// Computed once per instance from the enum member's name.
        /// </summary>
        private readonly string _featureKey = GodzillaModulesKey.RemoteAssistance.ToString();

        public RemoteAssistanceFacade(IBeforeTheVisitFlow beforeTheVisitFlow,
            IModuleIdentifyChangeNotifier moduleIdentifyChangeNotifier)
        {
            _beforeTheVisitFlow = beforeTheVisitFlow;
            _moduleIdentifyChangeNotifier = moduleIdentifyChangeNotifier;
        }

        public Task Start()
        {
            // Each start sends a fresh GUID, so every launch is reported with a distinct value.
            _moduleIdentifyChangeNotifier.NotifyModuleIdentifyChange(_featureKey, Guid.NewGuid().ToString());
            return _beforeTheVisitFlow.StartAsync();
        }
    }
}
