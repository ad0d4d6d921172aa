using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Flows.LearnMore;

/// <summary>
/// Opens and closes the learn-more page.
/// </summary>
public interface ILearnMoreFlow
{
    Task StartAsync();

    Task CloseAsync();
}
