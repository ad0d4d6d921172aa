using System;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Custom <see cref="UICommand"/> for <see cref="ProgramSelector"/> items.
    /// </summary>
    public class ProgramSelectorUICommand : UICommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramSelectorUICommand"/> class.
        /// </summary>
        /// <param name="execute">The execute method to be run.</param>
        /// <param name="canExecute">The canExecute method should be run before execute.</param>
        public ProgramSelectorUICommand(Action execute, Func<bool> canExecute) : base(execute, canExecute)
        {
        }

        /// <summary>
        /// Gets or sets the program number to bind to the program selector.
        /// </summary>
        public string ProgramNumber
        {
            // These values live in the base command's backing store, so bindings on selector items
            // are notified whenever they change.
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the program name to bind to the program selector.
        /// </summary>
        public string ProgramName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the rationale to bind to the program selector.
        /// </summary>
        public string Rationale
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets whether or not the program selector item should be highlighted.
        /// </summary>
        public bool IsHighlighted
        {
            get => GetBackingValue<bool>();
            // IsHighlighted and ShowRationale only drive how the item is shown; they do not affect
            // whether the command can execute.
            set => SetBackingValue<bool>(value);
        }

        /// <summary>
        /// Gets or sets whether or not the program selector item should display the rationale.
        /// </summary>
        public bool ShowRationale
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue<bool>(value);
        }
    }
}
