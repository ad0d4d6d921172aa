/*
 * WPF splash window that drives its progress bar from the previous run's startup timestamps.
 * StartProgressing, ZipUp and FadeAway raise direct routed events through the dispatcher, and the
 * duration properties are exposed for binding because DataContext is the window itself. Given
 * timestamps from the last run, the bar is meant to reach 90% of its maximum in the time that run
 * took to finish. Once the second-to-last reference point arrives, the remaining stretch gets a
 * shorter zip-up duration. With no history, the bar simply goes indeterminate.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Animation;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.SplashScreenBase
{
    /// <summary>
    /// Interaction logic for SplashScreenWindow.xaml
    /// </summary>
    [Export(typeof(ISplashScreenWindow), IsSingleton = true)]
    [SuppressMessage("ReSharper", "RedundantArgumentDefaultValue")]
    public partial class SplashScreenWindow : ISplashScreenWindow, ISplashScreenProgressController
    {
        /// <summary>
        /// Fraction of the last interval in the previous run that is used as the zip-up duration.
        /// </summary>
        private const double ZipUpDurationFactor = 0.33;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public Duration ProgressToFirstTargetDuration => new Duration(ProgressToFirstTargetTimeSpan);
        /// <summary>
        /// Set by StartProgressing to the last previous timestamp; for example, 4200 ms when the
        /// history is [800, 2100, 4200].
        /// </summary>
        public TimeSpan ProgressToFirstTargetTimeSpan { get; private set; }
        public Duration ProgressToEndSlowlyDuration { get; } = new Duration(TimeSpan.FromSeconds(10.0));
        public double ProgressBarMaximum { get; } = 1000.0;
        /// <summary>
        /// 900 when the maximum is 1000.
        /// </summary>
        public double ProgressFirstTargetValue => ProgressBarMaximum * 0.9;
        
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public Duration ZipUpDuration { get; set; }

        /// <summary>
        /// Direct routing means only handlers attached to this window receive the event.
        /// </summary>
        private static readonly RoutedEvent StartProgressingRequestedEvent = EventManager.RegisterRoutedEvent("StartProgressingRequested", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(SplashScreenWindow));

        public event RoutedEventHandler StartProgressingRequested
        {
            add => AddHandler(StartProgressingRequestedEvent, value);
            remove => RemoveHandler(StartProgressingRequestedEvent, value);
        }

        private static readonly RoutedEvent ZipUpRequestedEvent = EventManager.RegisterRoutedEvent("ZipUpRequested", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(SplashScreenWindow));
        
        public event RoutedEventHandler ZipUpRequested
        {
            add => AddHandler(ZipUpRequestedEvent, value);
            remove => RemoveHandler(ZipUpRequestedEvent, value);
        }
        
        private static readonly RoutedEvent CloseRequestedEvent = EventManager.RegisterRoutedEvent("CloseRequested", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(SplashScreenWindow));

        public event RoutedEventHandler CloseRequested
        {
            add => AddHandler(CloseRequestedEvent, value);
            remove => RemoveHandler(CloseRequestedEvent, value);
        }

        /// <summary>
        /// Counts UpdateProgress calls that happen while history exists; it is never reset.
        /// </summary>
        private int progressCounter;
        
        /// <summary>
        /// Gets or sets the content of the window.
        /// </summary>
        /// <value>
        /// The content of the <see cref="Window"/> object,
        /// which is an instance of <see cref="UIElement"/>.
        /// </value>
        /// <remarks>
        /// This assignment is only to satisfy the compiler as the return type of Content is an object.
        /// </remarks>
        public ISplashScreenContent Content
        {
            // Returns null when the content does not implement ISplashScreenContent.
            get => base.Content as ISplashScreenContent;
            set => base.Content = value;
        }

        private ICollection<double> previousTimeStamps = new List<double>();

        /// <summary>
        /// Reads through Content, so the content must be set before the bar is used.
        /// </summary>
        public System.Windows.Controls.ProgressBar ProgressBar => Content.ProgressBar;

        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreenWindow"/> class.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantArgumentDefaultValue")]
        [ImportingConstructor]
        public SplashScreenWindow(ISplashScreenContent content)
        {
            InitializeComponent();

            Content = content;
            DataContext = this;

            // Runs after Content is assigned, because the progress bar belongs to the content.
            ProgressBar.Maximum = ProgressBarMaximum;
        }

        public void FadeAway()
        {
            // A missing resource key yields null, so without a fade-out storyboard the window
            // closes at once.
            if (!(Resources["FadeOutStoryboard"] is Storyboard))
            {
                // Ensures that the splash screen window is closed even when the fade out animation is not available
                Dispatcher.Invoke(this.Close);
                return;
            }
            
            // The fade-in is stopped before the close request is raised, so the two animations do
            // not run together.
            Dispatcher.Invoke(
                () => (Resources["FadeInStoryboard"] as Storyboard)?.Stop());
            
            RaiseCloseRequestedEvent();
        }

        public void SetProgressBarIndeterminate()
        {
            Dispatcher.Invoke(() => ProgressBar.IsIndeterminate = true);
        }

        public void StartProgressing(ICollection<double> previousTimeStamps)
        {
            // With an empty history, no start event is raised and the stored history stays as it
            // was, so UpdateProgress and ZipUp then return early.
            if(previousTimeStamps.Count == 0)
            {
                Dispatcher.Invoke(() => ProgressBar.IsIndeterminate = true);
                return;
            }

            this.previousTimeStamps = previousTimeStamps;
            ProgressToFirstTargetTimeSpan = TimeSpan.FromMilliseconds(this.previousTimeStamps.Last());
            RaiseStartProgressingRequestedEvent();
        }

        public void UpdateProgress()
        {
            if (previousTimeStamps.Count == 0)
            {
                return;
            }

            progressCounter++;
            // With the history [800, 2100, 4200], the zip-up starts on the second update. With a
            // single timestamp, the target is 0, which the counter never equals after being
            // incremented, so updates never trigger a zip-up.
            if (progressCounter == previousTimeStamps.Count - 1)
            {
                ZipUp();
            }
        }

        public void ZipUp()
        {
            if (previousTimeStamps.Count == 0)
            {
                return;
            }

            // Last minus second-to-last timestamp. With exactly one timestamp, the interval is
            // measured from zero.
            double zipUpDurationTimeSpanInMilliSeconds = (previousTimeStamps.Last() - previousTimeStamps.Reverse().Skip(1).FirstOrDefault()) * ZipUpDurationFactor;

            ZipUpDuration = new Duration(TimeSpan.FromMilliseconds(zipUpDurationTimeSpanInMilliSeconds));

            RaiseZipUpRequestedEvent();
        }

        private void RaiseStartProgressingRequestedEvent()
        {
            // Dispatcher.Invoke runs the event synchronously on the window's thread, so callers on
            // other threads can safely start the animation.
            Dispatcher.Invoke(() => { RaiseEvent(new RoutedEventArgs(StartProgressingRequestedEvent)); });
        }

        private void RaiseZipUpRequestedEvent()
        {
            Dispatcher.Invoke(() => { RaiseEvent(new RoutedEventArgs(ZipUpRequestedEvent)); });
        }

        private void RaiseCloseRequestedEvent()
        {
            Dispatcher.Invoke(() => { RaiseEvent(new RoutedEventArgs(CloseRequestedEvent)); });
        }

        /// <summary>
        /// Closing the window raises its Closed event, which SplashScreen uses to raise its own
        /// Closed event and shut down this dispatcher.
        /// </summary>
        public void FadeOutStoryboardCompleted(object sender, EventArgs e)
        {
            Close();
        }
    }
}
