using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.Common;

/// <summary>
/// A flow that closes its pages and drops its subscriptions when asked.
/// </summary>
public interface ICleanableFlow
{
    Task CleanupAsync();
}
