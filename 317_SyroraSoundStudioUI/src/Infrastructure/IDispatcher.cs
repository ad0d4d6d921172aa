/*
 * Runs work on the UI dispatcher, which is looked up on every call: the application's dispatcher,
 * or the calling thread's dispatcher when there is no application. The Dispatch overloads queue
 * the action and return at once, while Invoke blocks until the action has run. CheckAccess is true
 * only on the dispatcher's own thread.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Infrastructure
{
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    public interface IDispatcher
    {
        bool CheckAccess();

        void Dispatch(Action action);

        void Dispatch<T>(Action<T> action, T argument);

        void Dispatch<T1, T2>(Action<T1, T2> action, T1 argument1, T2 argument2);

        void Invoke(Action action);
    }

    [Component(Lifecycle.Singleton)]
    internal sealed class UiDispatcher : IDispatcher
    {
        /// <summary>
        /// Resolving the dispatcher per call lets the class work before and without a WPF
        /// Application.
        /// </summary>
        private Dispatcher Dispatcher => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public bool CheckAccess() => Dispatcher.CheckAccess();

        public void Dispatch(Action action) => Dispatcher.BeginInvoke(action);

        public void Dispatch<T>(Action<T> action, T argument) => Dispatcher.BeginInvoke(action, argument);

        public void Dispatch<T1, T2>(Action<T1, T2> action, T1 argument1, T2 argument2) => Dispatcher.BeginInvoke(action, argument1, argument2);

        /// <summary>
        /// Unlike Dispatch, this waits for the action to run, so calling it from the UI thread runs
        /// the action inline.
        /// </summary>
        public void Invoke(Action action) => Dispatcher.Invoke(action);
    }
}
