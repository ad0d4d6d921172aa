using System;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
namespace Syrora.OneApp.Module.WFU.Core.Preconditions;

/// <summary>
/// Subscribers receive precondition results as they change, in addition to on-demand checks.
/// </summary>
public interface IPreconditionController : IObservable<UpdatePreconditions>
{
    /// <summary>
    /// Check on preconditions that should be met for firmware update to take place.
    /// </summary>
    UpdatePreconditions CheckPreconditions(WfuFlowContext context);
}
