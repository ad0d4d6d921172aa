/*
 * A list row that re-raises its inner toggle's Toggled event with itself as sender and exposes
 * toggled and loading state as bindable properties. When bound to a ToggleConsentWrapper with a
 * Context, it subscribes to that context's CommandExecutionBlocker and mirrors each bool into
 * InputTransparent.
 */
using System.Reactive.Disposables;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls {
    public sealed partial class LoadingToggleListElement : ListElement
    {
        /// <summary>
        /// Two-way so that flips made in the control flow back to the bound source.
        /// </summary>
        [BindableProperty(typeof(bool), BindingMode = BindingMode.TwoWay)]
        public static readonly BindableProperty IsToggledProperty;

        [BindableProperty(typeof(bool))]
        public static readonly BindableProperty IsLoadingProperty;

        private IDisposable? _inputTransparentSubscription;

        public LoadingToggleListElement() {
            InitializeComponent();
        }

        public event EventHandler<ToggledEventArgs>? Toggled;

        private void ToggleControlToggled(object? sender, ToggledEventArgs e) {
            this.Toggled?.Invoke(this, e);
        }
        
        protected override void OnBindingContextChanged()
        { 
            base.OnBindingContextChanged();
            
           // Dispose first so a replaced binding context no longer drives InputTransparent.
           this._inputTransparentSubscription?.Dispose();
           if (this.BindingContext is ToggleConsentWrapper { Context: { } context }) {
               this._inputTransparentSubscription = context.CommandExecutionBlocker?.Subscribe(this.OnInputTransparentNext);
           }
        }

        private void OnInputTransparentNext(bool isInputTransparent)
        {
            // Values may arrive off the UI thread, so the update is marshalled to the main thread.
            MainThread.BeginInvokeOnMainThread(() => this.InputTransparent = isInputTransparent);
        }
    }
}
