using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The class <see cref="SidedUICommand"/> is an <see cref="UICommand"/> that is a representation of one side only.
    /// </summary>
    public class SidedUICommand : UICommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SidedUICommand"/> class.
        /// </summary>
        /// <param name="execute">The action to perform.</param>
        public SidedUICommand(Action execute)
            : base(execute)
        {
        }

        /// <summary>
        /// Gets or sets the side this command is representing.
        /// </summary>
        public CommandSide Side
        {
            // The constructor does not set Side, so it holds the backing store's unset value until
            // assigned.
            get => GetBackingValue<CommandSide>();
            set => SetBackingValue(value);
        }
    }
}
