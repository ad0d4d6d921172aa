/*
 * Contract for the update flow: start it with a WfuParameter, then move forward or back, with a
 * WfuFlowContext exposed.
 */
#nullable enable
using System.Threading.Tasks;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using Syrora.OneApp.Module.Contracts.Wfu;

namespace Syrora.OneApp.Module.WFU.Core.Navigation
{
    public interface IWfuFlow
    {
        WfuFlowContext Context { get; }
        Task StartAsync(WfuParameter wfuParameter);
        Task GoNextAsync();
        Task GoBackAsync();
    }
}
