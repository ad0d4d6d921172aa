using System;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppression
{
    /// <summary>
    /// Represents creation information used when binding UI to trimmer behavior.
    /// </summary>
    public class HierarchicalCreationData
    {
        /// <summary>
        /// Gets or sets the associated trimmer.
        /// </summary>
        public string TrimmerName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether different resource keys for the last item
        /// shall be used, e.g. not the index of the item itself. This property is used when
        /// setting the label key using <see cref="IParameterBasedHierarchicalUIData.CreateData"/>.
        /// </summary>
        public bool UseDifferentResourceKeysForLastItem { get; set; }

        /// <summary>
        /// Gets or sets the context name. It is this relation that is used for sorting of trimmer values.
        /// If the value is null it will use the <see cref="TrimmerName"/> instead.
        /// </summary>
        public string ContextName { get; set; }

        /// <summary>
        /// Gets or sets the prefix of the label key to use when binding the UI. If null the
        /// the default behavior is to construct the label using the <see cref="TrimmerName"/> and
        /// the value.
        /// </summary>
        public string LabelKeyPrefix { get; set; }

        /// <summary>
        /// Gets or sets the undo/redo format to be used if the trimmer behavior shall
        /// use the undo/redo manager on changes.
        /// </summary>
        public string UndoRedoIdFormat { get; set; }

        /// <summary>
        /// Gets or sets the graphic key builder. May be null to use the default value.
        /// For more information see <see cref="HierarchicalUIData.CreateData"/>.
        /// </summary>
        public Func<string, string> GraphicKeyBuilder { get; set; }

        /// <summary>
        /// For more information see <see cref="HierarchicalUIData.CreateData"/>.
        /// </summary>
        public HierarchicalCreationData(
            string trimmerName,
            string labelKeyPrefix,
            string undoRedoIdFormat)
        {
            // The optional properties are left at their defaults: ContextName and
            // GraphicKeyBuilder stay null and UseDifferentResourceKeysForLastItem stays false.
            this.TrimmerName = trimmerName;
            this.LabelKeyPrefix = labelKeyPrefix;
            this.UndoRedoIdFormat = undoRedoIdFormat;
        }

        /// <summary>
        /// For more information see <see cref="HierarchicalUIData.CreateData"/>.
        /// </summary>
        public HierarchicalCreationData(
            string trimmerName,
            string labelKeyPrefix,
            string undoRedoIdFormat,
            bool useDifferentResourceKeysForLastItem)
            : this(trimmerName, labelKeyPrefix, undoRedoIdFormat)
        {
            // The delegated constructor runs first, so the three shared values are always set
            // before this flag.
            this.UseDifferentResourceKeysForLastItem = useDifferentResourceKeysForLastItem;
        }

        /// <summary>
        /// For more information see <see cref="HierarchicalUIData.CreateData"/>.
        /// </summary>
        public HierarchicalCreationData(
            string trimmerName,
            string labelKeyPrefix,
            string undoRedoIdFormat,
            string contextName)
            : this(trimmerName, labelKeyPrefix, undoRedoIdFormat)
        {
            // Overrides the sorting relation; when left null the trimmer name is used for sorting.
            this.ContextName = contextName;
        }
    }
}
