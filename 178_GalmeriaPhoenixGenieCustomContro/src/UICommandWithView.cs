/*
 * A UICommand with an empty action that tracks whether a named view is expanded. Executing it sets
 * IsExpanded to true, and a change of Available to false sets IsExpanded to false.
 */
namespace Galmeria.Phoenix.GenieCustomControls
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// <see cref="UICommand"/> with a view name that can be expanded.
    /// </summary>
    public class UICommandWithView : UICommand
    {
        /// <summary>
        /// Passes an empty action to the base, so executing it does nothing beyond what the base
        /// does and the expansion in Execute.
        /// </summary>
        public UICommandWithView(string viewName, Func<bool> canExecute, Func<bool> isAvailable, Lazy<IEventAggregator> eventAggregator)
            : base(() => { }, canExecute, isAvailable, eventAggregator, null)
        {
            this.ViewName = viewName;
            // if not available, collapse
            this.PropertyChanged += this.UICommandWithView_PropertyChanged;
        }

        public bool IsExpanded
        {
            get => this.GetBackingValue<bool>();
            set => this.SetBackingValue(value);
        }
        
        public string ViewName
        {
            get => this.GetBackingValue<string>(); 
            set => this.SetBackingValue(value);
        }

        private void UICommandWithView_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Reacts only when Available turns false. Becoming available again does not re-expand
            // the view.
            if (e.PropertyName == nameof(Available))
            {
                if (!this.Available)
                {
                    this.IsExpanded = false;
                }
            }
        }

        public override void Execute(object? parameter)
        {
            // The base call runs first, and IsExpanded is set only after it returns.
            base.Execute(parameter);
            // when executing, expand the view.
            this.IsExpanded = true;
        }
    }
}
