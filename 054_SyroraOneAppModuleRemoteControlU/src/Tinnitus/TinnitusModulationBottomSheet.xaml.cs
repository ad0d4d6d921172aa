/*
 * Shows the selected tinnitus modulation's name and description in a bottom sheet, and blocks
 * input while a modulation loads. The constructor subscribes to two view model properties and
 * moves each notification onto the main UI thread before the handlers touch controls. A loading
 * signal blanks both labels and shows the loader. The loader is hidden only when a non-null
 * selection arrives, not when loading ends. Both subscriptions sit in one composite disposable
 * that Dispose empties.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;
using DynamicData.Binding;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.UI.Tinnitus
{
    public sealed partial class TinnitusModulationBottomSheet : OneAppBottomSheetPopup, IDisposable
    {
        private readonly ILocalizer _localizer;
        private const string Placeholder = " ";
        /// <summary>
        /// Holds both property subscriptions so Dispose can end them together.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = new();

        public TinnitusModulationBottomSheet(TinnitusModulationViewModel viewModel, ILocalizer localizer) : base(viewModel)
        {
            _localizer = localizer;
            InitializeComponent();

            // ObserveOn is needed because the handlers set control properties on the UI thread.
            viewModel.WhenValueChanged(x => x.SelectedModulation)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(OnSelectedModulationChanged)
                .DisposeWith(_subscriptions);

            viewModel.WhenValueChanged(x => x.IsModulationLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(OnModulationLoading)
                .DisposeWith(_subscriptions);
        }

        public void Dispose()
        {
            // Clear disposes every held subscription, so neither handler runs after this.
            _subscriptions.Clear();
        }

        private void OnModulationLoading(bool isLoading)
        {
            if (isLoading)
            {
                ModulationName.Text = Placeholder;
                ModulationDescription.Text = Placeholder;
                Loader.IsVisible = true;
            }
            // Set for both true and false, so the modulation list takes input again once loading
            // ends, while the labels and loader keep their loading state.
            TinnitusModulationsView.InputTransparent = isLoading;
        }

        private void OnSelectedModulationChanged(TinnitusModulationItem modulation)
        {
            // A null selection leaves the labels and loader as they are.
            if (modulation == null)
            {
                return;
            }

            Loader.IsVisible = false;
            // Each type maps to a name key and a description key; for example, Mild yields the
            // Mild key and its _Desc key. Any type not listed throws.
            var (resourceName, descriptionResourceName) = modulation.Type switch
            {
                Lib.Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.Off => (
                    "RemoteControl_TinnitusModulation_Off", "RemoteControl_TinnitusModulation_Off_Desc"),
                Lib.Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.Tranquil => ("RemoteControl_TinnitusModulation_Tranquil", "RemoteControl_TinnitusModulation_Tranquil_Desc"),
                Lib.Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.Mild => ("RemoteControl_TinnitusModulation_Mild", "RemoteControl_TinnitusModulation_Mild_Desc"),
                Lib.Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.Spirited => (
                    "RemoteControl_TinnitusModulation_Spirited", "RemoteControl_TinnitusModulation_Spirited_Desc"),
                Lib.Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.Bustling => (
                    "RemoteControl_TinnitusModulation_Bustling", "RemoteControl_TinnitusModulation_Bustling_Desc"),
                _ => throw new ArgumentOutOfRangeException(nameof(modulation.Type), modulation.Type, null)
            };
            ModulationName.Text = _localizer.GetString(resourceName);
            ModulationDescription.Text = _localizer.GetString(descriptionResourceName);
        }
    }
}
