using Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.Models;
using Syrora.OneApp.Module.Authentication.Core.Models;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DeleteAccount.Navigation
{
    /// <summary>
    /// Interface for Delete Account flow.
    /// </summary>
    public interface IDeleteAccountFlow
    {
        /// <summary>
        /// Method for starting the Delete Account flow.
        /// </summary>
        IObservable<FlowProgress<bool>> Start();

        /// <summary>
        /// Method for going to next step in the Delete Account flow.
        /// </summary>
        /// <param name="navigationParameter">Base class for all delete account flow navigation parameter.</param>
        Task GoNextAsync(DeleteAccountNavigationParameter navigationParameter);
    }
}
