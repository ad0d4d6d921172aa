/*
 * Backs the DAI FM accessories screen by composing child setting objects: a binaural
 * program-change toggle, a binaural startup-program selector and a left/right pair of
 * M-relative-to-DAI settings, plus side coupling and a firmware-update command. The constructor
 * builds the children from their factories. Initialize, the subscribe pair and the
 * instrument-settings requery handler pass each call on to the children. The screen-level
 * IsEnabled is derived from the two binaural children after they are initialized, and a change to
 * it during requery is announced through IsEnabledChanged.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DaiFmAccessories
{
    [Export(typeof(DaiFmAccessoriesViewModel))]
    public class DaiFmAccessoriesViewModel : PhoenixViewModelBase, IContentAware
    {
        /// <summary>
        /// Held as a Lazy and read on each access, so HasContentToShow sees the instrument
        /// selection current at that time.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event EventHandler IsEnabledChanged = delegate { };

        [ImportingConstructor]
        public DaiFmAccessoriesViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            SideCouplingData.Factory sideCouplingDataFactory,
            DAIProgramChangeData.Factory daiProgramChangeDataFactory,
            DAIStartupProgramData.Factory daiStartupProgramDataFactory,
            MRelativeToDaiData.Factory mRelativeToDaiDataFactory)
            : base(viewModelSupport)
        {
            this.selectionSupport = selectionSupport;

            DAIProgramChange = daiProgramChangeDataFactory();
            StartupProgram = daiStartupProgramDataFactory();
            // One instance per side; the side passed to each factory call becomes that instance's
            // side.
            MRelativeToDai = new ObservableSideable<MRelativeToDaiData>
                                 {
                                     Left = mRelativeToDaiDataFactory(StrictSide.Left),
                                     Right = mRelativeToDaiDataFactory(StrictSide.Right)
                                 };

            // A delegate rather than a value, so the condition is evaluated each time it is
            // invoked, not once here. Coupling applies only when the fitting is binaural and every
            // selected instrument has a DAI connector.
            Func<bool> shouldCoupleInstruments = () => selectionSupport.Value.IsBinaural &&
                                                       selectionSupport.Value.Instruments.All(InstrumentFeatures.HasDAIConnector);

            SideCoupling = sideCouplingDataFactory(shouldCoupleInstruments);
        }

        public UICommand UpdateFirmwareCommand
        {
            get { return GetBackingValue<UICommand>(); }
            set { SetBackingValue(value); }
        }

        public DAIProgramChangeData DAIProgramChange { get; set; }

        public SideCouplingData SideCoupling { get; private set; }

        public ObservableSideable<MRelativeToDaiData> MRelativeToDai { get; private set; }
        public DAIStartupProgramData StartupProgram { get; private set; }

        public bool HasContentToShow
        {
            // True as soon as any selected instrument has a DAI connector; with no instruments it
            // is false.
            get { return selectionSupport.Value.Instruments.Any(InstrumentFeatures.HasDAIConnector); }
        }

        public bool IsEnabled
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        public override void Initialize()
        {
            base.Initialize();

            // The children are initialized before IsEnabled is computed because the next step
            // reads their IsEnabled.
            MRelativeToDai.ForEach(c => c.Initialize());
            DAIProgramChange.Initialize();
            StartupProgram.Initialize();

            // The screen counts as enabled when either binaural setting is enabled; the per-side
            // M-relative settings play no part in it.
            IsEnabled = DAIProgramChange.IsEnabled || StartupProgram.IsEnabled;

            SideCoupling.Initialize();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            MRelativeToDai.ForEach(c => c.SubscribeToEvents());
            DAIProgramChange.SubscribeToEvents();
            StartupProgram.SubscribeToEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            MRelativeToDai.ForEach(c => c.UnsubscribeFromEvents());
            DAIProgramChange.UnsubscribeFromEvents();
            StartupProgram.UnsubscribeFromEvents();
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            MRelativeToDai.ForEach(c => c.Initialize());
            DAIProgramChange.Initialize();
            StartupProgram.Initialize();

            // Only a real change raises IsEnabledChanged. For example, if both children were
            // disabled and DAIProgramChange now reports enabled, IsEnabled goes from false to true
            // and the event fires once; an unchanged value raises nothing.
            var wasEnabled = IsEnabled;
            IsEnabled = DAIProgramChange.IsEnabled || StartupProgram.IsEnabled;
            if (wasEnabled != IsEnabled)
            {
                IsEnabledChanged(this, EventArgs.Empty);
            }
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // The firmware-update command wraps the existing "MenuAndToolBar.Hattori.Launch"
            // command under its own Id and label key.
            var toolBarItemCommand = GetCommand("MenuAndToolBar.Hattori.Launch");
            UpdateFirmwareCommand = new UICommand(toolBarItemCommand) { Id = "UpdateFirmware", LabelKey = "String.Command.MenuAndToolBar.Hattori.UpgradeInstrument.Description" };
        }
    }
}
