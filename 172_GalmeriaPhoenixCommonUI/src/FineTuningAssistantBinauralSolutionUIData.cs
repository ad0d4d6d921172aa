namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The base class for a binaural solution
    /// </summary>
    public class FineTuningAssistantBinauralSolutionUIData : FineTuningAssistantSolutionUIData
    {
        /// <summary>
        /// Gets or sets the solution content
        /// </summary>
        public HierarchicalUIData SolutionContent { get; set; }

        /// <summary>
        /// Gets or sets the sides availability
        /// </summary>
        public Sideable<bool> AvailableSides { get; set; }

        /// <summary>
        /// Gets or sets the ApplyBothSidesCommand.
        /// </summary>
        public IUICommand ApplyBothSidesCommand
        {
            // Stored as UICommand; assigning an IUICommand of another type will not read back
            // through this getter.
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        /// <inheritdoc />
        public override bool IsSolutionEnabled
        {
            get
            {
                // Without a command the solution is disabled; the value is queried on each read
                // and raises no change notification.
                return this.ApplyBothSidesCommand?.CanExecute(null) ?? false;
            }
        }

        /// <summary>
        /// Gets or sets the warning key.
        /// </summary>
        [LanguageChangeAware]
        public string WarningKey
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the side trimmer values are in sync.
        /// </summary>
        public bool SideTrimmerValuesAreInSync
        {
            // Reports whether the side trimmer values are in sync.
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
    }
}
