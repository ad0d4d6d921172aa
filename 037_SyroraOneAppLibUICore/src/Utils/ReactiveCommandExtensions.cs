/*
 * Extension helpers for ReactiveUI commands. One wraps a command so that it is skipped while the
 * view model's shared blocker is set, and the others bind IsExecuting states to properties.
 */
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Lib.UI.Core.Utils;

public static class ReactiveCommandExtensions
{
    public static ReactiveCommand<T, Unit> WithExecutionBlocker<T>(this ReactiveCommand<T, Unit> command, OneAppViewModel viewModel)
    {
        // Mirrors the latest blocker value; the subscription lives in the view model's
        // Subscriptions, so it ends when they are disposed.
        var isBlocked = false;
        viewModel.Subscriptions.Add(
            viewModel
                .CommandExecutionBlocker
                .Subscribe(blocked => isBlocked = blocked));

        return ReactiveCommand.CreateFromTask<T, Unit>(
            async parameter =>
            {
                // While any command wrapped for this view model is running, a new execution
                // completes at once with Unit and the inner command never runs.
                if (isBlocked)
                {
                    return Unit.Default;
                }
                viewModel
                    .CommandExecutionBlocker
                    .OnNext(true);
                // The finally block clears the blocker even when the inner command throws, so
                // later commands are not left blocked; the exception still reaches the caller.
                try
                {
                    return await command.Execute(parameter).ToTask();
                }
                finally
                {
                    viewModel
                        .CommandExecutionBlocker
                        .OnNext(false);
                }
            },
            command.CanExecute);
    }

    public static ReactiveCommand<TParam, TResult> WithIsExecutingProperty<TParam, TResult, TContext>(this ReactiveCommand<TParam, TResult> command, TContext context, Expression<Func<TContext, bool>> propertySelector)
        where TContext : ReactiveObject
    {
        // Returns the same command so the call can be chained, and the property follows
        // IsExecuting.
        command.IsExecuting.ToPropertyEx(context, propertySelector);
        return command;
    }

    public static IObservable<bool> IsAnyCommandExecuting(this ReactiveObject context, params ICommand[] commands)
    {
        // Each command must be an IReactiveCommand or the cast fails. The result is true while at
        // least one command runs and is emitted only on change.
        return commands
            .Cast<IReactiveCommand>()
            .Select(c => c.IsExecuting)
            .CombineLatest(s => s.Any(isExecuting => isExecuting))
            .DistinctUntilChanged();
    }

    public static IDisposable ToPropertyExIsAnyCommandExecuting<T>(this T context, Expression<Func<T, bool>> propertySelector, params ICommand[] commands)
        where T : ReactiveObject
    {
        return context
            .IsAnyCommandExecuting(commands)
            .ToPropertyEx(context, propertySelector);
    }
}
