/*
 * Abstraction of an action block: post items, complete it, observe queue length and completion.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;

public interface IActionBlock<in TInput>
{
    Task Completion { get; }
    int InputCount { get; }
    void Complete();
    bool Post(TInput item);

}
