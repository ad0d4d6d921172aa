// Stand-in for the ReactiveUI 6 commands (ReactiveCommand<T>, CreateAsyncTask) and activation interfaces.
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ReactiveUI
{
    /// <summary>ReactiveUI 6 name of a view that supports WhenActivated.</summary>
    public interface IActivatable : IActivatableView
    {
    }

    /// <summary>ReactiveUI 6 name of a view model that supports WhenActivated.</summary>
    public interface ISupportsActivation
    {
        /// <summary>
        /// The commands here take no scheduler, so results reach subscribers on whatever thread
        /// finishes the execution, whereas ReactiveUI 6 commands deliver them through
        /// RxApp.MainThreadScheduler by default.
        /// </summary>
        ViewModelActivator Activator { get; }
    }

    public interface IReactiveCommand : ICommand, IDisposable
    {
        IObservable<bool> CanExecuteObservable { get; }

        IObservable<bool> IsExecuting { get; }

        IObservable<Exception> ThrownExceptions { get; }
    }

    public interface IReactiveCommand<out T> : IReactiveCommand, IObservable<T>
    {
    }

    /// <summary>
    /// A command whose executions are an observable of results; without an async body the result is the
    /// execution parameter.
    /// </summary>
    public class ReactiveCommand<T> : IReactiveCommand<T>
    {
        private readonly Func<object, Task<T>> executeAsync;
        private readonly Subject<T> results = new Subject<T>();
        private readonly Subject<Exception> exceptions = new Subject<Exception>();
        private readonly BehaviorSubject<bool> isExecuting = new BehaviorSubject<bool>(false);
        private readonly IDisposable canExecuteSubscription;
        private bool canExecute = true;

        public ReactiveCommand(IObservable<bool> canExecute, Func<object, Task<T>> executeAsync)
        {
            this.executeAsync = executeAsync;
            CanExecuteObservable = (canExecute ?? Observable.Return(true)).CombineLatest(isExecuting, (can, busy) => can && !busy).DistinctUntilChanged().Publish().RefCount();
            canExecuteSubscription = CanExecuteObservable.Subscribe(value =>
            {
                this.canExecute = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public event EventHandler CanExecuteChanged;

        public IObservable<bool> CanExecuteObservable { get; }

        public IObservable<bool> IsExecuting => isExecuting.DistinctUntilChanged();

        public IObservable<Exception> ThrownExceptions => exceptions;

        public static ReactiveCommand<object> Create(IObservable<bool> canExecute = null)
        {
            return new ReactiveCommand<object>(canExecute, parameter => Task.FromResult(parameter));
        }

        public static ReactiveCommand<T> CreateAsyncTask(IObservable<bool> canExecute, Func<object, Task<T>> executeAsync)
        {
            return new ReactiveCommand<T>(canExecute, executeAsync);
        }

        public static ReactiveCommand<Unit> CreateAsyncTask(IObservable<bool> canExecute, Func<object, Task> executeAsync)
        {
            return new ReactiveCommand<Unit>(canExecute, async parameter =>
            {
                await executeAsync(parameter);
                return Unit.Default;
            });
        }

        public static ReactiveCommand<T> CreateAsyncTask(Func<object, Task<T>> executeAsync)
        {
            return new ReactiveCommand<T>(null, executeAsync);
        }

        public bool CanExecute(object parameter)
        {
            return canExecute;
        }

        public void Execute(object parameter)
        {
            // A failed execution still reaches ThrownExceptions, but the fault is then swallowed
            // even when nothing subscribes. ReactiveUI 6 instead sends exceptions that nobody
            // observes to RxApp.DefaultExceptionHandler.
            ExecuteAsyncTask(parameter).ContinueWith(t => { }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public async Task<T> ExecuteAsyncTask(object parameter = null)
        {
            isExecuting.OnNext(true);
            try
            {
                var result = await executeAsync(parameter);
                results.OnNext(result);
                return result;
            }
            catch (Exception exception)
            {
                exceptions.OnNext(exception);
                throw;
            }
            finally
            {
                isExecuting.OnNext(false);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return results.Subscribe(observer);
        }

        public void Dispose()
        {
            canExecuteSubscription.Dispose();
            results.OnCompleted();
        }
    }

    public static class ReactiveCommandMixins
    {
        /// <summary>ReactiveUI 6 ToCommand: a command that can execute while the observable says so.</summary>
        public static ReactiveCommand<object> ToCommand(this IObservable<bool> canExecute)
        {
            return ReactiveCommand<object>.Create(canExecute);
        }
    }
}
