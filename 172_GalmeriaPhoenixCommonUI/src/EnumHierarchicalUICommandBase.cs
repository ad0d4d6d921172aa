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
    public abstract class EnumHierarchicalUICommandBase<T> : HierarchicalUICommand
        where T : struct, IConvertible
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumHierarchicalUICommandBase{T}" /> class.
        /// </summary>
        /// <param name="action">The action to perform.</param>
        /// <param name="canExecute">An optional predicate to decide if this command can execute.</param>
        /// <param name="sortingService">An optional function that gives the sorting service. Do not provide a function to disable sorting.</param>
        /// <param name="newItemFunc">A function that provides an <see cref="UICommand" /> for each subcommand given the <typeparamref name="T" /> value.</param>
        /// <param name="filter">The optional filter predicate to apply.</param>
        /// <param name="labelKeyResolver">An optional function that provides the label for each subcommand given the <typeparamref name="T" /> value.</param>
        /// <param name="descriptionKeyResolver">An optional function that provides the description for each subcommand given the <typeparamref name="T" /> value.</param>
        /// <param name="graphicKeyResolver">An optional function that provides the graphic for each subcommand given the <typeparamref name="T"/> value.</param>
        protected EnumHierarchicalUICommandBase(
            Action action,
            Func<bool> canExecute,
            Lazy<ISortingService> sortingService,
            Func<T, UICommand> newItemFunc,
            Func<T, bool> filter = null,
            Func<T, string> labelKeyResolver = null,
            Func<T, string> descriptionKeyResolver = null,
            Func<T, string> graphicKeyResolver = null)
        : base(action, canExecute)
        {
            // The base constructor has already run, so Subcommands exists. The derived constructor
            // body runs after this call, so Subcommands is filled before it picks a selection.
            InitializeSubcommands(sortingService, newItemFunc, filter, labelKeyResolver, descriptionKeyResolver, graphicKeyResolver);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumHierarchicalUICommandBase{T}" /> class.
        /// </summary>
        /// <param name="sortingService">An optional function that gives the sorting service. Do not provide a function to disable sorting.</param>
        /// <param name="newItemFunc">A function that provides an <see cref="UICommand" /> for each subcommand given the <typeparamref name="T" /> value.</param>
        /// <param name="filter">The optional filter predicate to apply.</param>
        /// <param name="labelKeyResolver">An optional function that provides the label for each subcommand given the <typeparamref name="T" /> value.</param>
        /// <param name="descriptionKeyResolver">An optional function that provides the description for each subcommand given the <typeparamref name="T" /> value.</param>
        /// <param name="graphicKeyResolver">An optional function that provides the graphic for each subcommand given the <typeparamref name="T"/> value.</param>
        protected EnumHierarchicalUICommandBase(
            Lazy<ISortingService> sortingService,
            Func<T, UICommand> newItemFunc,
            Func<T, bool> filter = null,
            Func<T, string> labelKeyResolver = null,
            Func<T, string> descriptionKeyResolver = null,
            Func<T, string> graphicKeyResolver = null)
        {
            // This overload leaves action and canExecute at the base defaults; only the
            // subcommands differ.
            InitializeSubcommands(sortingService, newItemFunc, filter, labelKeyResolver, descriptionKeyResolver, graphicKeyResolver);
        }

        /// <summary>
        /// T must be an enum type. The struct and IConvertible constraints also admit types such as
        /// int, and Enum.GetValues throws ArgumentException for those.
        /// </summary>
        private void InitializeSubcommands(
            Lazy<ISortingService> sortingService,
            Func<T, UICommand> newItemFunc,
            Func<T, bool> filter,
            Func<T, string> labelKeyResolver,
            Func<T, string> descriptionKeyResolver,
            Func<T, string> graphicKeyResolver)
        {
            var enumType = typeof(T);

            // The query is deferred. newItemFunc and the resolvers run when the sorting service or
            // AddRange enumerates the sequence, not on this line. GetValues orders values by their
            // unsigned magnitude, not by declaration order.
            var unsortedSubcommands = Enum.GetValues(enumType)
                .Cast<T>()
                .Where(filter ?? (item => true))
                .Select(item =>
                {
                    // The Id is the member name, so Color.Red gives "Red". A value with no named
                    // member gives its number instead.
                    var id = item.ToString(CultureInfo.InvariantCulture);
                    // The Id, label, description and graphic keys assigned below overwrite
                    // whatever newItemFunc put on the command.
                    var subcommand = newItemFunc(item);
                    subcommand.Id = id;
                    // The default key is built from the enum type name and the Id. Color.Red gives
                    // "String.Common.Color.Red.Label".
                    subcommand.LabelKey = labelKeyResolver != null
                        ? labelKeyResolver(item)
                        : string.Format(CultureInfo.InvariantCulture, "String.Common.{0}.{1}.Label", enumType.Name, id);
                    // There is no default description: without a resolver the key is null.
                    subcommand.DescriptionKey = descriptionKeyResolver?.Invoke(item);
                    // Without a resolver the graphic key is the bare Id, for example "Red".
                    subcommand.GraphicKey = graphicKeyResolver is not null ? graphicKeyResolver(item) : id;
                    return subcommand;
                });

            // A null Lazy disables sorting and keeps GetValues order. A non-null Lazy is always
            // forced here. The sort scope is keyed by the enum name, for example "Enum.Color", and
            // items are passed with their Id and Label, case-insensitive.
            var sortedSubcommands = sortingService == null
                ? unsortedSubcommands
                : sortingService.Value.Sort<UICommand>(
                    string.Format(CultureInfo.InvariantCulture, "Enum.{0}", enumType.Name),
                    unsortedSubcommands,
                    item => item.Id,
                    item => item.Label,
                    ignoreCase: true); // the service names it ignoreCase (was caseSensitive: false)

            // Subcommands starts empty, so after construction it holds exactly the generated
            // commands.
            Subcommands.AddRange(sortedSubcommands);
        }
    }
}
