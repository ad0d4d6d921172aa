using Syrora.OneApp.Module.Authentication.Core.Flows.Shared.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using Syrora.OneApp.Module.Authentication.Core.Models;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Navigation
{
    /// <summary>
    /// Interface for Create Account flow.
    /// </summary>
    public interface ICreateAccountFlow
    {
        /// <summary>
        /// Method for starting the create account flow.
        /// </summary>
        IObservable<FlowProgress<CreateAccountFlowResult>> Start(CreateAccountNavigationParameter navigationParameter);

        /// <summary>
        /// Method for going to next step in the Create Account flow.
        /// </summary>
        /// <param name="navigationParameter">Base class for all create account flow navigation parameter.</param>
        Task GoNextAsync(AuthenticationNavigationParameterBase navigationParameter);

        /// <summary>
        /// Method for going to next step in the Create Account flow.
        /// </summary>
        Task GoNextAsync();

        /// <summary>
        /// Method for finishing the create account flow.
        /// </summary>
        Task FinishFlow();
    }
}
