using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Lib.UI.Core.Utils;

/// <summary>
/// Easy to use extensions for commands
/// </summary>
public static class CommandExtensions
{
    /// <summary>
    /// Easy way to execute command async
    /// </summary>
    /// <param name="command">One app command</param>
    /// <returns>Unit observable</returns>
    public static IObservable<Unit> ExecuteAsync(this ICommand command)
    {
        // Only an exact ReactiveCommand<Unit, Unit> returns its real execution observable. Other
        // commands run synchronously without a CanExecute check, then return a completed Unit.
        if (command is ReactiveCommand<Unit, Unit> reactiveCommand)
        {
            return reactiveCommand.Execute();
        }

        command.Execute(null);
        return Observable.Return(Unit.Default);
    }

    /// <summary>
    /// Easy way to execute command with parameter async
    /// </summary>
    /// <param name="command">One app command</param>
    /// <param name="param">The given parameter</param>
    /// <typeparam name="TParam">Type of the given parameter</typeparam>
    /// <returns>Unit observable</returns>
    public static IObservable<Unit> ExecuteAsync<TParam>(this ICommand command, TParam param)
    {
        // The cast needs an exact ReactiveCommand<TParam, Unit>; a different parameter type takes
        // the synchronous path.
        if (command is ReactiveCommand<TParam, Unit> reactiveCommand)
        {
            return reactiveCommand.Execute(param);
        }

        command.Execute(param);
        return Observable.Return(Unit.Default);
    }

    public static void SafeExecute(this ICommand command, object? parameter)
    {
        // A null command, or one that cannot execute, is skipped silently.
        if (command != null && command.CanExecute(parameter))
        {
            command.Execute(parameter);
        }
    }
}
