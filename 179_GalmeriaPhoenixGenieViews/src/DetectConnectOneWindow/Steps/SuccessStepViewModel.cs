/*
 * View model for the final step of the flow. After Start, it shows a footer that counts down from
 * three, one second per tick. It closes by running the callback given to Start when the count
 * reaches zero or when the user presses Close. The timer is created in the constructor and stops
 * on either close, and cleanup after closing also stops it. The footer text is rebuilt on every
 * countdown change from a localized template chosen by a feature toggle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Threading;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    /// <summary>
    /// ViewModel for the success step.
    /// </summary>
    [Export(typeof(SuccessStepViewModel), typeof(ISuccessStepViewModel), IsSingleton = false)]
    public class SuccessStepViewModel : PhoenixViewModelBase, ISuccessStepViewModel
    {
        /// <summary>
        /// The number of seconds shown at Start; with the one-second interval, the callback runs
        /// about three seconds later.
        /// </summary>
        private const int InitialCountdown = 3;
        private readonly DispatcherTimer timer;
        /// <summary>
        /// Null until Start runs, so a Close before Start only stops the timer, thanks to the
        /// null-conditional call.
        /// </summary>
        private Action? closeCallback;
        /// <summary>
        /// Assigned only in AddCommands.
        /// </summary>
        private IUICommand? closeCommand;

        /// <summary>
        /// Implements the <see cref="Factory"/> construction delegate.
        /// </summary>
        /// <returns>A view model of type <see cref="SuccessStepViewModel"/>.</returns>
        [ImportingFactory]
        public delegate ISuccessStepViewModel Factory();

        /// <summary>
        /// Initializes a new instance of the <see cref="SuccessStepViewModel"/> class.
        /// </summary>
        /// <param name="viewModelSupport">The view model support.</param>
        [ImportingConstructor]
        public SuccessStepViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            // A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so
            // the countdown and footer updates run there.
            this.timer = new DispatcherTimer();
            this.timer.Interval = TimeSpan.FromSeconds(1.0);
            this.timer.Tick += this.OnTimerTick;
        }

        #region IOneWindowStepViewModel
        /// <inheritdoc />
        public bool CanCancel => true;

        /// <inheritdoc />
        public bool CanPreviewSelectedInstruments => true;

        /// <inheritdoc />
        public bool DisplaySelectedInstrumentDetails => false;

        /// <inheritdoc />
        public bool CanChangeFittingLevel => false;

        /// <inheritdoc />
        public bool CanDisplayNotifications => false;

        /// <inheritdoc />
        public bool ShallUpdateDemoFlexUpdateButtonDescription => false;

        /// <inheritdoc />
        public ReadOnlySideable<bool> CanChangeSelection { get; } = new ();

        /// <inheritdoc />
        public IReadOnlyCollection<string> NotificationsFilter { get; } = Array.Empty<string>();

        /// <summary>
        /// Explicit interface member that exposes the base command collection, which holds the
        /// Close command.
        /// </summary>
        UICollection<IUICommand> IOneWindowStepViewModel.Commands => this.Commands;
        #endregion

        /// <inheritdoc />
        public new string? FooterLabel
        {
            get => this.GetBackingValue<string?>();
            // Private setter: the footer changes only through the Countdown setter.
            private set => this.SetBackingValue(value);
        }

        /// <inheritdoc cref="ISuccessStepViewModel"/>
        public int Countdown
        {
            get => this.GetBackingValue<int>();
            private set
            {
                // The value is stored first because the footer is formatted from this.Countdown,
                // which is read back through the getter.
                this.SetBackingValue(value);
                // The GenieFlexDesign toggle picks which of the two localized templates is used.
                var labelKey = this.IsFeatureEnabled(FeatureName.GenieFlexDesign) ? "String.ZENTATRA.ConnectDetect.Success.Countdown.Format(Countdown)" : "String.ConnectDetect.Success.Countdown.Format(Countdown)";
                var labelTemplate = this.GetLocalizedString(labelKey);
                // For example, a Countdown of 2 formats the template with the value 2 in the
                // current culture.
                this.FooterLabel = string.Format(CultureInfo.CurrentCulture, labelTemplate, this.Countdown);
            }
        }

        /// <inheritdoc />
        protected override void AddCommands()
        {
            base.AddCommands();

            // The Close button is marked preferred only when GenieFlexDesign is enabled.
            this.closeCommand = new UICommand(this.ExecuteClose)
            {
                Id = "Close",
                LabelKey = "String.Common.Command.Close.Label",
                IsPreferred = IsFeatureEnabled(FeatureName.GenieFlexDesign),
            };

            this.Commands.Add(this.closeCommand);
        }

        /// <inheritdoc cref="ISuccessStepViewModel"/>
        public void Start(Action callback)
        {
            this.closeCallback = callback;
            this.Countdown = SuccessStepViewModel.InitialCountdown;
            // The countdown is reset before the timer starts, so the first tick moves it from 3 to
            // 2.
            this.timer.Start();
            LoggingExtensions.PerformanceAreasLogging?.OnInstrumentConnected();
        }

        private void ExecuteClose()
        {
            // Stopping first ends further ticks, so the countdown cannot call the callback again
            // after a manual close.
            this.StopTimer();
            this.closeCallback?.Invoke();
        }

        private void OnTimerTick(object? sender, EventArgs e)
        {
            // Trace: 3 goes to 2, then 1, then 0, and on the third tick the check below closes the
            // step.
            this.Countdown--;

            // Using <= rather than == also closes the step if the count is somehow already at or
            // below zero.
            if (this.Countdown <= 0)
            {
                this.ExecuteClose();
            }
        }

        /// <inheritdoc cref="PhoenixViewModelBase"/>
        public override void CleanupAfterClosing()
        {
            // Stops the timer when the window closes before the countdown or Close has done so,
            // then defers to the base cleanup.
            this.StopTimer();
            base.CleanupAfterClosing();
        }

        private void StopTimer()
        {
            // Stopping a DispatcherTimer that is not running has no effect, so both close paths
            // can call this.
            this.timer.Stop();
        }
    }
}
