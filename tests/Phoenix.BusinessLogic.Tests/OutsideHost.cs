using System.Reflection;

namespace Phoenix.BusinessLogic.Tests;

/// <summary>
/// An outside host the business logic talks to (the Noah office system, the installed product models), given as a
/// table of the calls the tested path makes: method name to answer. Any other call fails the test.
/// </summary>
public class OutsideHost<T> : DispatchProxy where T : class
{
    private Dictionary<string, Func<object[], object>> answers;

    internal static T Create(Dictionary<string, Func<object[], object>> answers)
    {
        var host = DispatchProxy.Create<T, OutsideHost<T>>();
        ((OutsideHost<T>)(object)host).answers = answers;
        return host;
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args) =>
        answers.TryGetValue(targetMethod.Name, out var answer)
            ? answer(args)
            : throw new NotSupportedException($"{typeof(T).Name}.{targetMethod.Name} is not part of the tested path");
}
