using System;
using System.Reactive;
using System.Threading.Tasks;

using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.Authentication.Core.Consents;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Models;
using Syrora.OneApp.Module.Authentication.Core.Models;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Navigation
{
    /// <summary>
    /// Interface for Marketing Consent Flow.
    /// </summary>
    public interface IMarketingConsentFlow
    {
        /// <summary>
        /// Method for starting the Marketing Consent flow.
        /// </summary>
        IObservable<FlowProgress<Unit>> Start(MarketingToggleRequest request);
        
        /// <summary>
        /// Method for going to next step in the Marketing Consent flow.
        /// </summary>
        Task GoNext(GoNextVariant variant);
    }
}
