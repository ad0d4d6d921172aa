/*
 * Creates IActionBlock instances from either a synchronous per-item action or a Task-returning
 * asynchronous one.
 */
using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;

public interface IActionBlockFactory
{
    IActionBlock<TInput> Create<TInput>(Action<TInput> action);
    IActionBlock<TInput> Create<TInput>(Func<TInput, Task> action);
}
