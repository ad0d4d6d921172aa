using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An <see cref="UICommand"/> that supports text input from a virtual keyboard.
    /// </summary>
    public class TextInputUICommand : UICommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextInputUICommand" /> class.
        /// </summary>
        /// <param name="execute">The action to perform.</param>
        /// <param name="canExecute">An optional predicate to decude if this command can execute.</param>
        public TextInputUICommand(Action execute, Func<bool> canExecute = null)
        : base(execute, canExecute)
        {
        }

        /// <summary>
        /// Occurs when the <see cref="Text"/> has changed.
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get { return GetBackingValue<string>(); }
            set
            {
                // The value is stored before the event fires, so handlers read the new Text.
                // TextChanged is raised on every set, including a set to the current value.
                SetBackingValue(value);
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
