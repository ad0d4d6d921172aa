using System.Threading.Tasks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;

public interface IConsumerSupportFlow
{
    /// <summary>
    /// Opens the phone's mail composer addressed to support, with the report body and the exported app logs.
    /// Returns false when no mail can be composed on this phone.
    /// </summary>
    Task<bool> ComposeSupportMailAsync(string email);

    Task GoBackAsync();
}
