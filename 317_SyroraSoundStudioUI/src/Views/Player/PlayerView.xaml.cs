/*
 * Lets the user seek playback by pressing and dragging across the time-amplitude control. A left
 * press captures the mouse, moves update the position while the mouse is captured, and the release
 * sets a final value and frees the capture. Each pointer position becomes a fraction of the
 * control's width, which is written to the view model's Progress. Handlers are attached on Loaded
 * and detached on Unloaded, and these events also bracket the view model's OnOpen and OnClose
 * calls.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Syrora.SoundStudio.UI.Infrastructure;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Views.Player
{
    /// <summary>The media player view</summary>
    [ExcludeFromCodeCoverage]
    public partial class PlayerView : BaseView, IViewFor<PlayerVm>
    {
        private const double Min = 0d;
        private const double Max = 1d;

        /// <inheritdoc/>
        public PlayerView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <inheritdoc/>
        public PlayerVm ViewModel
        {
            // Returns null when DataContext holds something other than a PlayerVm.
            get => DataContext as PlayerVm;
            set => DataContext = value;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TimeAmplitudeControl.MouseLeftButtonDown += OnMouseLeftButtonDown;
            TimeAmplitudeControl.MouseMove += OnMouseMove;
            TimeAmplitudeControl.MouseLeftButtonUp += OnMouseLeftButtonUp;

            ViewModel.OnOpen();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            TimeAmplitudeControl.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            TimeAmplitudeControl.MouseMove -= OnMouseMove;
            TimeAmplitudeControl.MouseLeftButtonUp -= OnMouseLeftButtonUp;

            ViewModel.OnClose();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps move and release events coming to the control after the pointer leaves
            // it, so a drag can run past its edges.
            TimeAmplitudeControl.CaptureMouse();
            UpdateValueFromMouseEvent(e);
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UpdateValueFromMouseEvent(e);
            TimeAmplitudeControl.ReleaseMouseCapture();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moves with no press are ignored, because capture is held only between press and
            // release.
            if (TimeAmplitudeControl.IsMouseCaptured)
                UpdateValueFromMouseEvent(e);
        }

        private void UpdateValueFromMouseEvent(MouseEventArgs e)
        {
            var control = TimeAmplitudeControl;
            double x;

            // A control with no width yet seeks to the start instead of dividing by zero.
            if (control.ActualWidth <= double.Epsilon)
                x = Min;
            else
            {
                x = e.GetPosition(control).X / control.ActualWidth;
                // Positions left of the control map to Min, and at or past its right edge to its
                // last pixel, since a seek to the full length wraps to the start. Inside it, X 50
                // on a width of 200 gives 0.25.
                x = System.Math.Max(Min, System.Math.Min(x, (control.ActualWidth - 1) / control.ActualWidth));
            }

            // With Min 0 and Max 1, x passes through unchanged, so Progress is a fraction from 0
            // up to just below 1.
            ViewModel.Progress = Min + x * Max;
        }
    }
}
