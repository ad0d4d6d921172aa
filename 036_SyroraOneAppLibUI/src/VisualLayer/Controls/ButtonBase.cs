/*
 * Provides the shared touch, command, loading and visual-state handling for tappable bordered
 * controls whose inner view comes from a subclass through ButtonContent. Bindable property change
 * callbacks forward tap and long-press commands and their parameters into one TouchBehavior
 * attached in the constructor. That behavior also raises the touch events that drive the visual
 * states. Pressed, Released and Cancelled touches, plus changes to IsSelected, IsEnabled and
 * InputTransparent, choose among the Normal, Selected, Pressed, PressedSelected and Disabled
 * states. Setting IsLoading swaps the Border content between ButtonContent and a spinner created
 * on first use.
 */
using Bindables.Maui;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Touch;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls
{
    public abstract partial class ButtonBase : Border
    {
        /// <summary>
        /// The initializer creates the behavior before the constructor runs, so it is ready to be
        /// attached and ready for any property callback that writes commands into it.
        /// </summary>
        private readonly TouchBehavior _touchBehavior = new();
        /// <summary>
        /// Stays null until IsLoading first changes; SpinnerColorPropertyChanged skips it while
        /// null, and CreateSpinner reads SpinnerColor at creation instead.
        /// </summary>
        private LoadingSpinner LoadingSpinner { get; set; }

        [BindableProperty(typeof(System.Windows.Input.ICommand), OnPropertyChanged = nameof(OnCommandChanged))]
        public static readonly BindableProperty CommandProperty;

        [BindableProperty(typeof(object), OnPropertyChanged = nameof(OnCommandParameterChanged))]
        public static readonly BindableProperty CommandParameterProperty;

        [BindableProperty(typeof(Microsoft.Maui.CornerRadius), OnPropertyChanged = nameof(OnCornerRadiusPropertyChanged))]
        public static readonly BindableProperty CornerRadiusProperty;

        [BindableProperty(typeof(System.Windows.Input.ICommand), OnPropertyChanged = nameof(OnLongPressCommandChanged))]
        public static readonly BindableProperty LongPressCommandProperty;

        [BindableProperty(typeof(object), OnPropertyChanged = nameof(OnLongPressCommandParameterChanged))]
        public static readonly BindableProperty LongPressCommandParameterProperty;

        [BindableProperty(typeof(Microsoft.Maui.Graphics.Color), OnPropertyChanged = nameof(SpinnerColorPropertyChanged))]
        public static readonly BindableProperty SpinnerColorProperty;

        [BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnIsLoadingPropertyChanged))]
        public static readonly BindableProperty IsLoadingProperty;

        [BindableProperty(typeof(bool))]
        public static readonly BindableProperty IsSelectedProperty;

        /// <summary>
        /// Subscribes to touches before attaching the behavior, then requests the initial Normal,
        /// Selected or Disabled state.
        /// </summary>
        protected ButtonBase()
        {
            this._touchBehavior.ElementTouched += this.OnButtonTouched;
            Behaviors.Add(this._touchBehavior);
            SetIdleState();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A change to any of these recomputes the idle state, e.g. IsSelected true gives
            // Selected and IsEnabled false gives Disabled.
            if (propertyName == nameof(IsSelected) || propertyName == nameof(IsEnabled) || propertyName == nameof(InputTransparent))
            {
                SetIdleState();
            }
        }

        /// <summary>
        /// Supplied by the subclass; UpdateLoadingSpinner hides it while loading and restores it as
        /// Content afterwards.
        /// </summary>
        protected abstract View ButtonContent { get; }

        private static void OnLongPressCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ButtonBase buttonBase)
            {
                // Long press is switched on only when an ICommand is set; null or a non-command
                // value turns it off and clears the command.
                buttonBase._touchBehavior.IsLongPressEnabled = newValue is System.Windows.Input.ICommand;
                buttonBase._touchBehavior.LongPressCommand = newValue as System.Windows.Input.ICommand;
            }
        }

        private static void OnLongPressCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ButtonBase buttonBase)
            {
                buttonBase._touchBehavior.LongPressCommandParameter = newValue;
            }
        }

        private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ButtonBase buttonBase)
            {
                buttonBase._touchBehavior.TapCommand = newValue as System.Windows.Input.ICommand;
            }
        }

        private static void OnCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ButtonBase buttonBase)
            {
                buttonBase._touchBehavior.TapCommandParameter = newValue;
            }
        }

        private static void OnCornerRadiusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Values that are not a CornerRadius are ignored; otherwise a new RoundRectangle
            // replaces the stroke shape on each change.
            if (bindable is ButtonBase buttonBase && newValue is Microsoft.Maui.CornerRadius cornerRadius)
            {
                buttonBase.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                {
                    CornerRadius = cornerRadius
                };
            }
        }

        private static void OnIsLoadingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ButtonBase buttonBase && newValue is bool isLoading)
            {
                buttonBase.UpdateLoadingSpinner(isLoading);
            }
        }

        private void UpdateLoadingSpinner(bool isLoading)
        {
            // Lazily create LoadingSpinner when IsLoading changes for the first time
            this.LoadingSpinner ??= CreateSpinner();

            // While loading, the spinner runs and replaces the content; otherwise it stops and
            // ButtonContent returns visible. A first change to false still creates the spinner.
            if (isLoading)
            {
                LoadingSpinner.IsRunning = true;
                ButtonContent.IsVisible = false;
                Content = LoadingSpinner;
            }
            else
            {
                LoadingSpinner.IsRunning = false;
                ButtonContent.IsVisible = true;
                Content = ButtonContent;
            }
        }

        private LoadingSpinner CreateSpinner()
        {
            // Width and height read the same application resource, so the spinner is square.
            return new LoadingSpinner
            {
                WidthRequest = Microsoft.Maui.Controls.Application.Current.GetResource<double>("OneAppButton_SpinnerSize"),
                HeightRequest = Microsoft.Maui.Controls.Application.Current.GetResource<double>("OneAppButton_SpinnerSize"),
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center,
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center,
                TintColor = SpinnerColor ?? Microsoft.Maui.Graphics.Colors.Transparent
            };
        }

        private static void SpinnerColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Before the spinner exists, the color stays only in the property and CreateSpinner
            // picks it up later.
            if (bindable is ButtonBase buttonBase
                && newValue is Microsoft.Maui.Graphics.Color spinnerColor
                && buttonBase.LoadingSpinner is not null)
            {
                buttonBase.LoadingSpinner.TintColor = spinnerColor;
            }
        }

        private void OnButtonTouched(object sender, TouchedEventArgs e)
        {
            // Touches on a disabled button change no visual state; commands held by the behavior
            // are not gated here.
            if (IsEnabled is false)
            {
                return;
            }

            switch (e.TouchType)
            {
                case TouchType.Pressed:
                    SetPressedState();
                    break;

                case TouchType.Released:
                case TouchType.Cancelled:
                // Dragging off the button returns it to idle even though the finger is still down (Cancelled).
                    SetIdleState();
                    break;
            }
        }

        private void SetPressedState()
        {
            // Selection persists while pressed, so a selected button shows PressedSelected instead
            // of Pressed.
            SetVisualState(IsSelected ? "PressedSelected" : "Pressed");
        }

        private void SetIdleState()
        {
            SetVisualState(IsSelected ? "Selected" : "Normal");
        }

        private void SetVisualState(string state)
        {
            // Disabled overrides every requested state, e.g. a Pressed request on a disabled
            // button yields Disabled.
            var newState = IsEnabled ? state : "Disabled";
            // The transition is queued on the dispatcher with a 1 ms delay rather than applied at
            // once, so it runs after the current call returns, including the call from the
            // constructor.
            Dispatcher.DispatchDelayed(System.TimeSpan.FromMilliseconds(1), () => Microsoft.Maui.Controls.VisualStateManager.GoToState(this, newState));
        }
    }
}
