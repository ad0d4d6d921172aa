using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An <see cref="IUICommand"/> implementation that contains <see cref="UICommand"/> subcommands.
    /// </summary>
    public class HierarchicalUICommand : UICommand, IExpandable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HierarchicalUICommand"/> class.
        /// </summary>
        public HierarchicalUICommand()
            : base()
        {
            //pass
        }

        /// <inheritdoc />
        public HierarchicalUICommand(Action action)
            : base(action)
        {
            //pass
        }

        /// <inheritdoc />
        public HierarchicalUICommand(System.Windows.Input.ICommand command, Lazy<IEventAggregator> eventAggregator)
            : base(command, eventAggregator)
        {
            //pass
        }

        /// <inheritdoc />
        public HierarchicalUICommand(Action execute, Func<bool> canExecute)
            : base(execute, canExecute)
        {
            //pass
        }

        /// <summary>
        /// Gets the collection of <see cref="UICommand">subcommands</see> for this command.
        /// </summary>
        public UICollection<IUICommand> Subcommands { get; } = new UICollection<IUICommand>();

        /// <summary>
        /// Gets or sets a value indicating whether this item is indeterminate.
        /// </summary>
        public bool IsPartiallyChecked
        {
            // Set independently; nothing here derives it from the subcommands' checked states.
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the currently selected subcommand.
        /// </summary>
        public IUICommand SelectedSubcommand
        {
            // Not checked against Subcommands, so any command, or null, can be assigned.
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expandable.
        /// </summary>
        public bool IsExpandable
        {
            // Independent of IsExpanded; nothing here stops IsExpanded from being true when this
            // is false.
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IExpandable"/> is expanded to show its children.
        /// </summary>
        /// <value><c>true</c> if this <see cref="IExpandable"/> is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            // Stored only; expanding does not populate or refresh Subcommands.
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <inheritdoc/>
        public override void Refresh()
        {
            // This command refreshes before its children, which refresh in collection order. A
            // nested HierarchicalUICommand recurses into its own subcommands.
            base.Refresh();
            foreach (var subcommand in Subcommands)
            {
                subcommand.Refresh();
            }
        }
    }
}
