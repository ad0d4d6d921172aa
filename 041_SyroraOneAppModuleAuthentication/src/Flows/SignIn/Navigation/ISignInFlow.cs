using Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Models;
using Syrora.OneApp.Module.Authentication.Core.Models;
using System;
using System.Reactive;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.SignIn.Navigation
{
    /// <summary>
    /// Interface for Sign In flow.
    /// </summary>
    public interface ISignInFlow
    {
        /// <summary>
        /// Method for starting the sign in flow.
        /// </summary>
        IObservable<FlowProgress<SignInResult>> Start();
    }
}
