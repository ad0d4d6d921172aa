/*
 * Opens the fitting recovery flow. It is reachable by a direct Start call and through an alert bar
 * interaction map that ties the fitting recovery message ID to Start.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;
using Syrora.OneApp.Module.Contracts.RemoteAssistance;
using Syrora.OneApp.Module.RemoteAssistance.Core.Recovery.Flow;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Navigation
{
    public class FittingRecoveryFacade : IFittingRecoveryFacade, IAlertBarInteractionSource
    {
        private readonly IFittingRecoveryFlow _fittingRecoveryFlow;

        public FittingRecoveryFacade(IFittingRecoveryFlow fittingRecoveryFlow)
        {
            _fittingRecoveryFlow = fittingRecoveryFlow;
            
            // Only the fitting recovery message has an entry, so this source handles an
            // interaction for that message alone.
            Interactions = new Dictionary<AppMessageId, Func<Task>>
            {
                { AppMessageId.HIsFittingRecovery, Start}
            };
        }
        
        /// <summary>
        /// Built once in the constructor and never changed afterward.
        /// </summary>
        public IReadOnlyDictionary<AppMessageId, Func<Task>> Interactions { get; }
        
        public Task Start()
        {
            return _fittingRecoveryFlow.StartAsync();
        }
    }
}
