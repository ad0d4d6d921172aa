/*
 * Backs the pediatric-settings confirmation dialog. It takes the suggested-change list as its
 * state, and builds an age message and a column header from the age range of the session's
 * pediatric client. Its commands all accept the latest age group. With FineTuningAssistant on, the
 * dialog shows an information banner, new-style texts and Yes/No commands that also store the
 * UseNewSettings preference; otherwise it offers a single Ok command. Initialize must complete
 * before the age strings and the header overwrite are bound.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.CustomControls;
using Galmeria.Phoenix.GenieViews.Preferences;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AdjustPediatricSettings
{
    [Export(typeof(AdjustPediatricSettingsViewModel), IsSingleton = false)]
    public class AdjustPediatricSettingsViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IPreferenceManager> preferenceManager;

        [ImportingConstructor]
        public AdjustPediatricSettingsViewModel(IViewModelSupport viewModelSupport, Lazy<IFittingSupport> fittingSupport,
            Lazy<ISessionManager> sessionManager, Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IPhoenixStringResolver> stringResolver, Lazy<IPreferenceManager> preferenceManager)
            : base(viewModelSupport)
        {
            this.fittingSupport = fittingSupport;
            this.sessionManager = sessionManager;
            this.clinicalDataManager = clinicalDataManager;
            this.stringResolver = stringResolver;
            this.preferenceManager = preferenceManager;
        }

        /// <summary>
        /// Initialize, AddCommands and both string builders read this, so each template and command
        /// choice follows the same toggle the module uses to pick the view.
        /// </summary>
        public bool ZentatraIsEnabled => IsFeatureEnabled(FeatureName.FineTuningAssistant);

        public IEnumerable<AdjustPediatricDataItem> SuggestedChanges
        {
            get { return GetBackingValue<IEnumerable<AdjustPediatricDataItem>>(); }
            set { SetBackingValue(value); }
        }

        public ObservableCollection<ColumnHeaderBindingData> HeaderOverwrites
        {
            get { return GetBackingValue<ObservableCollection<ColumnHeaderBindingData>>(); }
            set { SetBackingValue(value); }
        }

        public string AgeFrom
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string AgeTo
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// These fallbacks are used for the column header only: an open lower bound shows as 0 and
        /// an open upper bound as 18. AgeMessage uses the raw nullable values.
        /// </summary>
        public string AgeFromValue => AgeFrom ?? "0";

        public string AgeToValue => AgeTo ?? "18";

        public string AgeMessage
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public override void Initialize(object state)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            base.Initialize(state);
            // base.Initialize runs before the type check, so a wrong-typed state is rejected only
            // after the base class has seen it. Any IEnumerable that is not a List also fails the
            // as-cast.
            SuggestedChanges = state as List<AdjustPediatricDataItem>;

            if (SuggestedChanges == null)
            {
                throw new ArgumentException("Invalid state state is of the wrong type", nameof(state));
            }

            // Must exist before InitializeAge, which clears and fills it.
            HeaderOverwrites = new ObservableCollection<ColumnHeaderBindingData>();

            InitializeAge();

            if (ZentatraIsEnabled)
            {
                InlineBanner = new InlineBanner
                {
                    LabelKey = "String.AdjustPediatricSettings.FineTuning",
                    Severity = Application.ApplicationCore.Severity.Information
                };
            }
        }

        internal void ExecuteOk()
        {
            // Yes, No and Ok all end here, so every choice switches the session to the latest age
            // group and closes the dialog as accepted; only the stored preference differs.
            sessionManager.Value.UseLatestAgeGroup(fittingSupport.Value.SessionId);
            DialogResult = true;
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            if (!ZentatraIsEnabled)
            {
                Commands.Add(new UICommand(ExecuteOk) { Id = "Ok", LabelKey = "String.Common.Command.Ok.Label", IsPreferred = true });
                return;
            }

            var yesCommand = new HeaderedUICommand(ExecuteUseNewSettings) { Id = "Yes", HeaderKey = "String.AdjustPediatricSettings.AdjustSettingsFrameHeader", LabelKey = "String.AdjustPediatricSettings.Command.Yes.Label", GraphicKey = "CalculatePrescribedSettings" };
            Commands.Add(yesCommand);
            var noCommand = new HeaderedUICommand(ExecuteKeepSettings) { Id = "No", HeaderKey = "String.AdjustPediatricSettings.KeepSettingsFrameHeader", LabelKey = "String.AdjustPediatricSettings.Command.No.Label" };
            Commands.Add(noCommand);
        }
        
        private void ExecuteUseNewSettings()
        {
            preferenceManager.Value.SetPreference(PediatricFittingModePreference.UseNewSettings, true);
            ExecuteOk();
        }
        
        private void ExecuteKeepSettings()
        {
            preferenceManager.Value.SetPreference(PediatricFittingModePreference.UseNewSettings, false);
            ExecuteOk();
        }
        
        [LanguageChangeAware]
        private void InitializeAge()
        {
            var clinicalData = clinicalDataManager.Value.GetPediatricClient(fittingSupport.Value.SessionId);
            // A lower bound of 0 months gives null; otherwise months become years with at most one
            // decimal, so 30 months gives 2.5 and 36 gives 3. The format uses the current culture,
            // so the separator may be a comma.
            AgeFrom = clinicalData.LowerAgeBoundaryInMonths == 0 ? null : (clinicalData.LowerAgeBoundaryInMonths / 12d).ToString(@"0.#");
            // An upper bound of 215 months or more gives null; otherwise the years are rounded up,
            // so 40 months is 3.33 years and becomes 4.
            AgeTo = clinicalData.UpperAgeBoundaryInMonths >= 215 ? null : ((int)Math.Ceiling(clinicalData.UpperAgeBoundaryInMonths / 12d)).ToString();

            InitializeAgeMessage();

            var columnHeaderTemplate = stringResolver.Value.GetString(ZentatraIsEnabled 
                ? "String.AdjustPediatricSettings.PreferredSettings.NewSettingsInfo.Format(LowerAge.UpperAge)"
                : "String.AdjustPediatricSettings.PreferredSettings.Format(LowerAge.UpperAge)");
            // The lower and upper values fill the template's two arguments, falling back to 0 and
            // 18 when a bound is open.
            var columnHeader = string.Format(CultureInfo.CurrentCulture, columnHeaderTemplate, AgeFromValue, AgeToValue);

            // Clearing first keeps a single overwrite entry, for column index 2, even if this
            // method runs again.
            HeaderOverwrites.Clear();
            HeaderOverwrites.Add(new ColumnHeaderBindingData { ColumnIndex = 2, HeaderText = columnHeader});
        }

        /// <summary>
        /// Chooses one of three templates depending on which bounds are present, each in a new or
        /// old wording depending on the toggle.
        /// </summary>
        private void InitializeAgeMessage()
        {
            string messageTemplate;

            // The upper bound is tested first, so when both bounds are null the Above template is
            // used and the null lower age formats as an empty string.
            if (AgeTo == null)
            {
                messageTemplate = stringResolver.Value.GetString(
                    ZentatraIsEnabled ? "String.AdjustPediatricSettings.AgeInformation.New.Above.Format(LowerAge)" : "String.AdjustPediatricSettings.AgeInformation.Above.Format(LowerAge)");
                AgeMessage = string.Format(CultureInfo.CurrentCulture, messageTemplate, AgeFrom);
                return;
            }

            // Reached only when there is an upper bound, so this branch covers ranges whose lower
            // bound is 0 months.
            if (AgeFrom == null)
            {
                messageTemplate = stringResolver.Value.GetString(
                    ZentatraIsEnabled ? "String.AdjustPediatricSettings.AgeInformation.New.Below.Format(UpperAge)" : "String.AdjustPediatricSettings.AgeInformation.Below.Format(UpperAge)");
                AgeMessage = string.Format(CultureInfo.CurrentCulture, messageTemplate, AgeTo);
                return;
            }

            // Both bounds are set here; for example, 30 and 40 months give the arguments 2.5 and
            // 4.
            messageTemplate = stringResolver.Value.GetString(
                ZentatraIsEnabled ? "String.AdjustPediatricSettings.AgeInformation.New.Between.Format(LowerAge.UpperAge)" : "String.AdjustPediatricSettings.AgeInformation.Between.Format(LowerAge.UpperAge)");
            AgeMessage = string.Format(CultureInfo.CurrentCulture, messageTemplate, AgeFrom, AgeTo);
        }
    }
}
