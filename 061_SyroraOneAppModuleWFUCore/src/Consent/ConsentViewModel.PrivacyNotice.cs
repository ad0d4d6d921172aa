using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;

namespace Syrora.OneApp.Module.WFU.Core.Consent
{
    public sealed partial class ConsentViewModel
    {
        /// <summary>
        /// Opens the privacy notice; offline or with the service down the matching popup shows, and
        /// the notice counts as not acknowledged.
        /// </summary>
        private Task ShowPrivacyNoticeAsync()
        {
            return _marketingDocumentExplorer.Open(
                MarketingDocumentType.PrivacyNotice,
                _popupFacade.NoInternet.Start,
                _popupFacade.ServiceNotAvailable.Start,
                LogPrivacyNoticeNotAcknowledgedAsync);
        }
    }
}
