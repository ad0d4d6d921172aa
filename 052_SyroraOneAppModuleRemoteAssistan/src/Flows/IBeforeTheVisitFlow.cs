/*
 * Steps of the before-the-visit flow, including opening a chosen topic.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Flows;

public interface IBeforeTheVisitFlow
{
    Task StartAsync();
    Task GoNextAsync();
    Task GoBackAsync();
    Task OpenTopicAsync(BeforeTheVisitTopic topic);
}
