namespace Galmeria.Phoenix.GenieViews.ToolBar
{
    using System;
    using System.Globalization;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.ClientManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Represents displayable data of pediatric fitting mode.
    /// </summary>
    [Export(typeof(PediatricFittingModeData), IsSingleton = false)]
    public sealed class PediatricFittingModeData : PhoenixLanguageAwareBase
    {
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IFittingSupport> fittingSupport;

        /// <summary>
        /// Initializes a new instance of the <see cref="PediatricFittingModeData"/> class.
        /// </summary>
        /// <param name="pediatricSettingsCommand">The command to execute when clicking on a related control.</param>
        /// <param name="eventAggregator">Event aggregator.</param>
        /// <param name="clinicalDataManager">Clinical data manager.</param>
        /// <param name="fittingSupport">Fitting support.</param>
        [ImportingConstructor]
        public PediatricFittingModeData(
            IUICommand pediatricSettingsCommand,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IFittingSupport> fittingSupport)
            : base(eventAggregator)
        {
            PediatricSettingsCommand = pediatricSettingsCommand;
            this.clinicalDataManager = clinicalDataManager;
            this.fittingSupport = fittingSupport;
        }

        /// <summary>
        /// Gets a value indicating whether this mode is available for the selected client.
        /// </summary>
        public bool IsAvailable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets the age range.
        /// </summary>
        public string AgeRange
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }
        
        /// <summary>
        /// Gets the pediatric settings command.
        /// </summary>
        public IUICommand PediatricSettingsCommand
        {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Disables this mode.
        /// </summary>
        public void Disable()
        {
            // Clears only the flag, so AgeRange keeps its last text until the next Update.
            IsAvailable = false;
        }

        /// <summary>
        /// Updates age range on a tool bar.
        /// </summary>
        [LanguageChangeAware]
        public void Update()
        {
            // A null client means no pediatric client for this session, so the mode is shown as
            // unavailable.
            var client = clinicalDataManager.Value.GetPediatricClient(fittingSupport.Value.SessionId);
            if (client == null)
            {
                IsAvailable = false;
                return;
            }

            IsAvailable = true;

            // Lower boundary example: 30 months gives "2", and 8 months gives the culture's 0.5.
            string adultAgeString = AgeInMonthsToText(client.LowerAgeBoundaryInMonths);
            // One is added so the upper text names the age at which the range ends; an upper
            // boundary of 59 months becomes 60, which gives "5".
            string pedAgeString = AgeInMonthsToText(client.UpperAgeBoundaryInMonths + 1);
            // Clients with a pediatric instrument use a different format string, but both take the
            // same two arguments.
            string ageRangeFormat = client.HasPediatricInstrument() ? "String.MenuAndToolBar.PediatricFittingMode.Title.AgeRange.Format(PediatricInstrument)".GetString() : "String.MenuAndToolBar.PediatricFittingMode.Title.AgeRange.Format(BracketLow.BracketHigh)".GetString();
            // Marked LanguageChangeAware, so this text is rebuilt in the new language whenever the
            // language changes.
            AgeRange = string.Format(CultureInfo.CurrentCulture, ageRangeFormat, adultAgeString, pedAgeString);
            RefreshCommand();
        }

        /// <summary>
        /// Refreshes a command.
        /// </summary>
        public void RefreshCommand()
        {
            PediatricSettingsCommand.Refresh();
        }

        private static string AgeInMonthsToText(int months)
        {
            // Values outside 0 to 216 months give an empty string instead of an age.
            if (months < 0 || months > 216)
            {
                return string.Empty;
            }

            // The bands are checked in order: under 6 months is the minimum label, 6 to 11 months
            // is 0.5, and 204 to 216 months is the maximum label.
            if (months < 6)
            {
                return "String.PediatricSettings.Age.Minimum".GetString();
            }
            
            if (months < 12)
            {
                return 0.5.ToString(CultureInfo.CurrentCulture);
            }

            if (months >= 204)
            {
                return "String.PediatricSettings.Age.Maximum".GetString();
            }

            // Integer division rounds down to whole years: 143 months gives 11.
            return (months / 12).ToString(CultureInfo.CurrentCulture);
        }
        
        /// <summary>
        /// Creates pediatric fitting mode data for the given pediatric settings command.
        /// </summary>
        [ImportingFactory]
        public delegate PediatricFittingModeData Factory(IUICommand pediatricSettingsCommand);
    }
}
