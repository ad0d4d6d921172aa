using System;
using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An <see cref="Enum"/> based <see cref="HierarchicalUICommand"/> where is an <see cref="IUICommand"/> subcommand
    /// is generated for each value in the <typeparamref name="T"/> 
    /// using the <paramref name="newItemFunc"/> creator function.
    /// </summary>
    /// <typeparam name="T">
    /// An <see cref="Enum"/> type for which the commands are generated.
    /// </typeparam>
    public class EnumHierarchicalUICommand<T> : EnumHierarchicalUICommandBase<T>
        where T : struct, IConvertible
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumHierarchicalUICommand{T}"/> class.
        /// </summary>
        /// <param name="action">The action to perform.</param>
        /// <param name="canExecute">An optional predicate to decide if this command can execute.</param>
        /// <param name="sortingService">An optional function that gives the sorting service. Do not provide a function to disable sorting.</param>
        /// <param name="newItemFunc">A function that provides an <see cref="UICommand"/> for each subcommand given the <typeparamref name="T"/> value.</param>
        /// <param name="filter">The optional filter predicate to apply.</param>
        /// <param name="labelKeyResolver">An optional function that provides the label for each subcommand given the <typeparamref name="T"/> value.</param>
        /// <param name="descriptionKeyResolver">An optional function that provides the description for each subcommand given the <typeparamref name="T"/> value.</param>
        /// <param name="graphicKeyResolver">An optional function that provides the graphic for each subcommand given the <typeparamref name="T"/> value.</param>
        public EnumHierarchicalUICommand(
            Action action,
            Func<bool> canExecute,
            Lazy<ISortingService> sortingService,
            Func<T, UICommand> newItemFunc,
            Func<T, bool> filter = null,
            Func<T, string> labelKeyResolver = null,
            Func<T, string> descriptionKeyResolver = null,
            Func<T, string> graphicKeyResolver = null)
            : base(action, canExecute, sortingService, newItemFunc, filter, labelKeyResolver, descriptionKeyResolver, graphicKeyResolver)
        {
            // First() throws InvalidOperationException when no subcommand was generated, for
            // example when the filter rejects every enum value. With a sorting service, the
            // initial selection is whatever the service puts first, not the lowest enum value.
            SelectedSubcommand = Subcommands.First();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumHierarchicalUICommand{T}"/> class.
        /// </summary>
        /// <param name="sortingService">An optional function that gives the sorting service. Do not provide a function to disable sorting.</param>
        /// <param name="newItemFunc">A function that provides an <see cref="UICommand"/> for each subcommand given the <typeparamref name="T"/> value.</param>
        /// <param name="filter">The optional filter predicate to apply.</param>
        /// <param name="labelKeyResolver">An optional function that provides the label for each subcommand given the <typeparamref name="T"/> value.</param>
        /// <param name="descriptionKeyResolver">An optional function that provides the description for each subcommand given the <typeparamref name="T"/> value.</param>
        /// <param name="graphicKeyResolver">An optional function that provides the graphic for each subcommand given the <typeparamref name="T"/> value.</param>
        public EnumHierarchicalUICommand(
            Lazy<ISortingService> sortingService,
            Func<T, UICommand> newItemFunc,
            Func<T, bool> filter = null,
            Func<T, string> labelKeyResolver = null,
            Func<T, string> descriptionKeyResolver = null,
            Func<T, string> graphicKeyResolver = null)
            : base(sortingService, newItemFunc, filter, labelKeyResolver, descriptionKeyResolver, graphicKeyResolver)
        {
            // Same rule as the other constructor: at least one value must pass the filter.
            SelectedSubcommand = Subcommands.First();
        }

        /// <summary>
        /// Gets or sets the value of the currently <see cref="IsChecked"/>.
        /// </summary>
        /// <value>
        /// The value of the currently <see cref="IsChecked"/>.
        /// </value>
        public T SelectedValue
        {
            // The Id is parsed back into T. If SelectedSubcommand is null, or its Id was changed
            // to something that is neither a member name nor a number, this throws. An Id of "Red"
            // gives back Color.Red.
            get => (T)Enum.Parse(typeof(T), SelectedSubcommand.Id);
            // Single throws if the value was filtered out, and also if two subcommands share an
            // Id. Duplicate Ids happen when an enum has aliased members, for example A = 1 and B =
            // 1: GetValues returns the value twice and both copies format to the same name.
            set => SelectedSubcommand = Subcommands.Single(i => i.Id == value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
