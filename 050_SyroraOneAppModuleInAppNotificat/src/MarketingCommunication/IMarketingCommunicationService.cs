using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

public interface IMarketingCommunicationService
{
    /// <summary>The messages not yet expired, newest broadcast first.</summary>
    IReadOnlyList<MarketingCommunicationMessage> MarketingCommunicationMessages { get; }

    Task RefreshNotifications();
}
