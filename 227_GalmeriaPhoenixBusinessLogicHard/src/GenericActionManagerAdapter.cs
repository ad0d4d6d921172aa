/*
 * Adapts the HAL generic action manager to the Phoenix interface as a singleton export.
 * InvokeActionsAsync checks every requested action name against the connection's action catalog
 * and adds each action, with its prepared inputs, to one request builder. It sends the built batch
 * in a single HAL call, then passes each action the output of its own response so the action can
 * build its typed result. InvokeActionAsync is the one-action case of the same path.
 */
using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.ActionQueueContracts;
// using Galmeria.Phoenix.BusinessLogic.ActionQueueInterface;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.HardwareAbstractionTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.Linq;
    using System.Threading.Tasks;
    using System;
    using Composition;
    // using HardwareAbstractionFacadeInterface;

    [Export("HalManagerAdapter", typeof(IGenericActionManager), IsSingleton = true)]
    internal class GenericActionManagerAdapter : IGenericActionManager
    {
        private readonly Syrora.MpHal.WorkflowProcessor.IGenericActionManager service;

        [ImportingConstructor]
        public GenericActionManagerAdapter(Syrora.MpHal.WorkflowProcessor.IGenericActionManager service)
        {
            this.service = service;
        }

        public async Task<IGenericActionResponse> InvokeActionAsync(string mediumSessionId, string port, IGenericAction action)
        {
            // The loop below adds exactly one response per action, so a one-element array yields
            // one entry here.
            var responses = await InvokeActionsAsync(mediumSessionId, port, new[] { action }).ConfigureAwait(continueOnCapturedContext: false);
            return responses[0];
        }

        public async Task<IGenericActionResponse[]> InvokeActionsAsync(string mediumSessionId, string port, params IGenericAction[] actions)
        {
            var actionCatalog = service.GetActionCatalog(mediumSessionId, port);

            var requestBuilder = service.CreateActionRequestBuilder(mediumSessionId, port);
            foreach (var action in actions)
            {
                // All is true when no catalog entry carries this name, including when the catalog
                // is empty; such an action throws before any request is sent.
                var match = actionCatalog.Actions.All(a => a.Name != action.ActionName);

                if (match)
                    throw new InvalidOperationException($"Action '{action.ActionName}' does not exist for this connection");

                // The id handed back by the builder ties the parameters added next to this action.
                requestBuilder.AddAction(action.ActionName, out var id);

                foreach (var input in action.PrepareInputs())
                {
                    requestBuilder.AddParameter(id, input.Key, input.Value);
                }
            }

            var actionRequests = requestBuilder.Build();

            var responses = await service.InvokeActionsAsync(mediumSessionId, port, actionRequests).ConfigureAwait(false);

            var genericActionResponses = new List<IGenericActionResponse>();

            // Responses are matched by action name, so the result array keeps the order of the
            // actions passed in. When the same action name is passed more than once, its responses
            // are taken in the order they occur.
            var occurrences = new Dictionary<string, int>();
            foreach (var action in actions)
            {
                occurrences.TryGetValue(action.ActionName, out var seen);
                occurrences[action.ActionName] = seen + 1;
                // For actions [A, B, A], the first A takes the first A response, B takes the first
                // B response, and the second A takes the second A response; if there are fewer
                // responses than requests for a name, ElementAt throws.
                var actionResponse = responses.Where(r => r.ActionName == action.ActionName).ElementAt(seen);

                var response = action.CreateResponse(actionResponse.Output);

                genericActionResponses.Add(response);
            }

            return genericActionResponses.ToArray();
        }
    }
}
