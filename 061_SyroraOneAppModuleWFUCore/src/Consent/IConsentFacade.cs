using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WFU.Core.Consent
{
    /// <summary>
    /// Can only deal with a SINGLE consent for knowing if Firmware Update flow was
    /// approved by end-user
    /// </summary>
    public interface IConsentFacade
    {
        /// <summary>
        /// Returns null when storage gives no definite granted or not granted result.
        /// </summary>
        Task<bool?> GrantAsync();
        Task<bool?> IsGrantedAsync();
        Task WithdrawAsync();
    }
}
