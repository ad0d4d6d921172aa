/*
 * View model of a busy dialog whose closing and wait indicator are driven by an IShouldClose
 * object. Initialize subscribes to its two change events and applies its current state. The
 * handlers show or dispose the indicator and close the dialog, and TryClose unsubscribes, cleans
 * the object up and ends the dialog. EntertainmentKey derives the localisation keys for title and
 * message.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Shell;

namespace Galmeria.Phoenix.CommonUI.Support.Entertainment
{
    [Export(new[] { typeof(EntertainmentViewModel) }, IsSingleton = false)]
    public class EntertainmentViewModel : PhoenixViewModelBase, ILoggable
    {
        private const string KeyFormat = "String.Entertainment.{0}.{1}";
        // Handle of the shown wait indicator, null when none is shown; the null check in the
        // handler relies on this to avoid showing a second one.
        private IDisposable busyIndicator;
        private readonly Lazy<IWaitIndicator> waitIndicator;
        private readonly Lazy<ILogging<EntertainmentViewModel>> logging;
        private string entertainmentKey;
        // Makes TryClose run its body once, since it can be reached from Initialize, the change
        // handler and outside callers.
        private bool closed;
        private string titleKey;

        // Null when no logging instance was supplied to the constructor.
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public EntertainmentViewModel(Lazy<IWaitIndicator> waitIndicator, IViewModelSupport viewModelSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<EntertainmentViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;
            this.waitIndicator = waitIndicator;
        }

        // Must be set before Initialize, because a value assigned later is never subscribed to.
        public IShouldClose ShouldClose { get; set; }

        // Second and later calls return true without unsubscribing again, calling Cleanup or
        // setting DialogResult.
        public override bool TryClose()
        {
            if (closed)
            {
                return true;
            }

            closed = true;

            if (ShouldClose != null)
            {
                ShouldClose.ShouldCloseChanged -= OnShouldCloseChanged;
                ShouldClose.UseWaitIndicatorChanged -= OnUseWaitIndicatorChanged;
                ShouldClose.Cleanup();
            }

            DialogResult = true;
            this.Log().Debug("Entertainment window Dialog result set (closed)");

            busyIndicator?.Dispose();
            busyIndicator = null;

            return true;
        }

        public override void Initialize()
        {
            base.Initialize();

            if (ShouldClose != null)
            {
                ShouldClose.ShouldCloseChanged += OnShouldCloseChanged;
                ShouldClose.UseWaitIndicatorChanged += OnUseWaitIndicatorChanged;

                // The indicator is shown before the immediate close check, so a source that is
                // already closed still has its indicator disposed by TryClose.
                if (ShouldClose.UseWaitIndicator)
                {
                    busyIndicator = waitIndicator.Value.ShowIndicator();
                }

                if (ShouldClose.ShouldClose)
                {
                    TryClose();
                }
            }

            this.Log()
                .Debug("Entertainment ViewModel created and initialized");
        }

        private void OnShouldCloseChanged(object sender, EventArgs e)
        {
            if (ShouldClose.ShouldClose)
            {
                TryClose();
            }
        }

        private void OnUseWaitIndicatorChanged(object sender, EventArgs e)
        {
            // Shows an indicator only if none exists, and disposes and clears it whenever the flag
            // is false.
            if (ShouldClose.UseWaitIndicator && busyIndicator == null)
            {
                busyIndicator = waitIndicator.Value.ShowIndicator();
            }

            if (!ShouldClose.UseWaitIndicator)
            {
                busyIndicator?.Dispose();
                busyIndicator = null;
            }
        }

        public string MessageKey { get; private set; }

        // For the value Connect the keys become String.Entertainment.Connect.Title and
        // String.Entertainment.Connect.Message.
        public string EntertainmentKey
        {
            get => entertainmentKey;
            set
            {
                entertainmentKey = value;
                titleKey = string.Format(CultureInfo.InvariantCulture, KeyFormat, value, "Title");
                MessageKey = string.Format(CultureInfo.InvariantCulture, KeyFormat, value, "Message");
            }
        }

        [LanguageChangeAware]
        public override string Title
        {
            get
            {
                // Null until EntertainmentKey has been set.
                if (string.IsNullOrEmpty(titleKey))
                {
                    return null;
                }

                return GetLocalizedString(titleKey);
            }
        }
    }
}
