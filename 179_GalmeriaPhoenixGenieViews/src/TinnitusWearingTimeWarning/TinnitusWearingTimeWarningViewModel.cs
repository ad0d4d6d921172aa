/*
 * Warning-severity confirmation dialog about the tinnitus wearing time. It creates one
 * TinnitusMaxWearingTime object per side and watches each side's IsAvailable, then picks its
 * header and description from one-indicator or two-indicator string resources. The sides are
 * created and initialized in Initialize before the base initialization runs. SubscribeToEvents
 * attaches the property handlers and computes the text once, and UnsubscribeFromEvents detaches
 * the same handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using Prism.Events;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Tinnitus;

namespace Galmeria.Phoenix.GenieViews.TinnitusWearingTimeWarning
{
    [Export(typeof(TinnitusWearingTimeWarningViewModel), IsSingleton = false)]
    public class TinnitusWearingTimeWarningViewModel : ConfirmationDialogViewModelBase
    {
        /// <summary>
        /// Resource keys resolved through stringResolver; the "TwoIndicators" pair is used only
        /// when both sides are available.
        /// </summary>
        private const string OneIndicatorHeaderKey = "String.Tinnitus.SafetyLevelExceeded.Header.OneIndicator";
        private const string TwoIndicatorsHeaderKey = "String.Tinnitus.SafetyLevelExceeded.Header.TwoIndicators";
        private const string OneIndicatorDescriptionKey = "String.Tinnitus.SafetyLevelExceeded.Description.OneIndicator";
        private const string TwoIndicatorsDescriptionKey = "String.Tinnitus.SafetyLevelExceeded.Description.TwoIndicators";

        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly TinnitusMaxWearingTime.Factory tinnitusMaxWearingTimeFactory;

        public ObservableSideable<TinnitusMaxWearingTime> MaxWearingTime { get; } = new ObservableSideable<TinnitusMaxWearingTime>();

        [ImportingConstructor]
        public TinnitusWearingTimeWarningViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IPhoenixStringResolver> stringResolver,
            TinnitusMaxWearingTime.Factory tinnitusMaxWearingTimeFactory)
            : base(viewModelSupport)
        {
            this.stringResolver = stringResolver;
            this.tinnitusMaxWearingTimeFactory = tinnitusMaxWearingTimeFactory;
            Severity = Severity.Warning;
        }

        public bool BothAvailable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public string Header
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string Description
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public override void Initialize()
        {
            // Both sides must exist before SubscribeToEvents runs, since it attaches handlers to
            // Left and Right directly without null checks.
            MaxWearingTime.Left = tinnitusMaxWearingTimeFactory(StrictSide.Left);
            MaxWearingTime.Right = tinnitusMaxWearingTimeFactory(StrictSide.Right);
            MaxWearingTime.ForEach(side => side.Initialize());

            base.Initialize();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            MaxWearingTime.ForEach(side => side.SubscribeToEvents());
            MaxWearingTime.Left.PropertyChanged += OnMaxWearingTimePropertyChanged;
            MaxWearingTime.Right.PropertyChanged += OnMaxWearingTimePropertyChanged;

            // Computed once here because the handler only reacts to later changes, so without this
            // call the text would stay empty until IsAvailable changed.
            UpdateBothAvailableHeaderAndDescription();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            MaxWearingTime.ForEach(side => side.UnsubscribeFromEvents());
            MaxWearingTime.Left.PropertyChanged -= OnMaxWearingTimePropertyChanged;
            MaxWearingTime.Right.PropertyChanged -= OnMaxWearingTimePropertyChanged;
        }

        /// <summary>
        /// Changes to any other property are ignored, so only availability changes update the text.
        /// </summary>
        private void OnMaxWearingTimePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TinnitusMaxWearingTime.IsAvailable))
            {
                UpdateBothAvailableHeaderAndDescription();
            }
        }

        /// <summary>
        /// All three values are derived from the same All check. For example, with Left available
        /// and Right not, All is false, so BothAvailable is false and the one-indicator header and
        /// description are shown.
        /// </summary>
        private void UpdateBothAvailableHeaderAndDescription()
        {
            BothAvailable = MaxWearingTime.All(side => side.IsAvailable);

            Description = BothAvailable ?
                stringResolver.Value.GetString(TwoIndicatorsDescriptionKey) :
                stringResolver.Value.GetString(OneIndicatorDescriptionKey);

            Header = BothAvailable ?
                stringResolver.Value.GetString(TwoIndicatorsHeaderKey) :
                stringResolver.Value.GetString(OneIndicatorHeaderKey);
        }
    }
}
