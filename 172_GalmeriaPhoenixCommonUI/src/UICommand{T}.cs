using System;

using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Encapsulates an application command with some UI properties attached.
    /// </summary>
    public class UICommand<T> : UICommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand{T}"/> class.
        /// </summary>
        public UICommand(Action<T> action, Predicate<T> predicate)
            : base(new RelayCommand<T>(action, predicate), eventAggregator: null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand{T}"/> class.
        /// </summary>
        public UICommand(Action<T> action)
            : base(new RelayCommand<T>(action), eventAggregator: null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand{T}"/> class.
        /// </summary>
        public UICommand(Action<T> action, Predicate<T> predicate, Func<bool> isAvailable)
            : base(new RelayCommand<T>(action, predicate), isAvailable)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UICommand{T}"/> class.
        /// </summary>
        public UICommand(Action<T> action, Predicate<T> predicate, Func<bool> isAvailable, Lazy<IEventAggregator> eventAggregator, IUiSynchronizationContext uiSynchronizationContext)
            : base(new RelayCommand<T>(action, predicate), isAvailable, eventAggregator, uiSynchronizationContext)
        {
        }
    }
}
