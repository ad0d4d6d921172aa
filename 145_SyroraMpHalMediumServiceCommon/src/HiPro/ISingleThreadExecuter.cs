/*
 * Runs an action, or a function that returns a value, through Invoke and hands back the result.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro;

public interface ISingleThreadExecuter : IDisposable
{
    T Invoke<T>(Func<T> func);
    void Invoke(Action action);
}
