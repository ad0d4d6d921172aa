using Syrora.MpConfig;
using System;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.About
{
    /// <summary>
    /// A viewmodel that is able to present the view AboutView
    /// </summary>
    [Export(typeof(AboutViewModel), IsSingleton = false)]
    public class AboutViewModel : PhoenixViewModelBase
    {
        #region Private fields
        private readonly Lazy<IPhoenixVersion> phoenixVersion;
        private readonly Lazy<IUiResourceManager> marketManager;
        private readonly Lazy<IReleasePackageUpdater> releasePackageUpdater;

        public bool ShowHeadquartersInfo { get; set; } = true;
        public bool IsChRepLabelVisible { get; set; } = true;

        public string OpenWebsiteLabelKey { get; set; } = "String.About.Headquarters.Website.Label";
        public string OpenWebsiteLinkKey { get; set; } = "String.About.Headquarters.Website.Link";
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the AboutViewModel class
        /// </summary>
        /// <param name="phoenixVersion">The version of the Phoenix app</param>
        /// <param name="marketManager">The market manager that holds market data</param>
        /// <param name="viewModelSupport">An implementation of the Phoenix view model support interface</param>
        /// <param name="releasePackageUpdater"><see cref="IReleasePackageUpdater"/>The release package information.</param>
        [ImportingConstructor]
        public AboutViewModel(Lazy<IPhoenixVersion> phoenixVersion,
            Lazy<IUiResourceManager> marketManager,
            Lazy<IReleasePackageUpdater> releasePackageUpdater,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.phoenixVersion = phoenixVersion;
            this.marketManager = marketManager;
            this.releasePackageUpdater = releasePackageUpdater;
        }
        #endregion

        #region PhoenixViewModelBase overrides
        /// <inheritdoc />
        protected override void AddCommands()
        {
            base.AddCommands();

            Commands.Add(new UICommand(ExecuteOk, CanExecuteOk) { Id = "Ok", LabelKey = "String.Common.Command.Ok.Label" });

            // The command reuses a command registered under "OpenWebsite" and takes its label from
            // OpenWebsiteLabelKey, so that key must be set before AddCommands runs to take effect.
            OpenWebsiteCommand = new UICommand(GetCommand("OpenWebsite")) { Id = "OpenWebsite", LabelKey = OpenWebsiteLabelKey };
        }
        #endregion

        #region Properties and commands
        /// <summary>
        /// Gets the command used to open the website in the Web browser
        /// </summary>
        public ICommand OpenWebsiteCommand
        {
            get => GetBackingValue<ICommand>(nameof(OpenWebsiteCommand));
            private set => SetBackingValue(value, nameof(OpenWebsiteCommand));
        }

        /// <summary>
        /// Gets the complete build number including build, date and time stamp
        /// </summary>
        public string BuildNumber
        {
            get { return phoenixVersion.Value.Version; }
        }

        /// <summary>
        /// Gets the expire date of the Phoenix application
        /// </summary>
        [LanguageChangeAware]
        public DateTime ExpirationDate
        {
            get { return phoenixVersion.Value.ExpiryDate; }
        }

        /// <summary>
        /// Gets the Patch version of the Phoenix application
        /// </summary>
        public string PatchVersion
        {
            get
            {
                var patch = phoenixVersion.Value.PatchVersion;
                // Null is turned into an empty string, so UdiVersion can append it without a null
                // check.
                return string.IsNullOrEmpty(patch) ? string.Empty : patch;
            }
        }

        /// <summary>
        /// Gets the medical device version
        /// </summary>
        public string MedicalDeviceDescription
        {
            get
            {
                string version = GetMarketVersionString();
                var template = GetBrandedString("String.About.MedicalDeviceDescription.Format(MarketVersion)");
                // Invariant culture keeps the version text identical in every language; only the
                // template is branded.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, template, version);
            }
        }

        /// <summary>
        /// Gets the udi version.
        /// </summary>
        [LanguageChangeAware]
        public string UdiVersion
        {
            get
            {
                string version = GetMarketVersionString();
                var template = GetLocalizedString("String.About.Udi.Version.Format(MarketVersion)");
                // The patch is appended directly after the formatted text, e.g. template "UDI {0}"
                // with "2024.1" and patch ".3" gives "UDI 2024.1.3".
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, template, version) + PatchVersion;
            }
        }

        /// <summary>
        /// Gets name of the current market
        /// </summary>
        public string CurrentMarket => this.marketManager.Value.CurrentMarket.DisplayName;

        /// <summary>
        /// Gets the current update-level.
        /// </summary>
        [LanguageChangeAware]
        public string UpdateLevel
        {
            get
            {
                var level = releasePackageUpdater.Value.GetCurrentUpdateLevel();
                // An empty or null level shows the localized "not available" text instead of a
                // blank.
                return !string.IsNullOrEmpty(level) ? level : GetLocalizedString("String.About.UpdateLevel.Label.NotAvailable");
            }
        }

        /// <summary>
        /// Gets the remaining days before the Phoenix application expires
        /// </summary>
        public string RemainingDays
        {
            get
            {
                // The expiry date is truncated to midnight but now keeps its time, so the day
                // count rounds down; e.g. expiry on the 10th at 09:00 on the 8th gives 1 day and
                // 14 hours, which is 1.
                int days = (ExpirationDate.Date - DateTime.Now).Days;
                // Zero or negative days show nothing, so on the expiry day itself the text is
                // empty. The wording is fixed English, not localized.
                return days > 0 ? FormattableString.Invariant($"Remaining days: {days}") : String.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating if the Phoenix application has an expire date set
        /// </summary>
        public bool HasExpirationDate
        {
            get { return phoenixVersion.Value.HasExpiryDate; }
        }
        #endregion

        #region Command helpers

        /// <summary>
        /// Call this method to determine if the command <see cref="UICommand.Execute"/> should perform.
        /// </summary>
        /// <returns></returns>
        private static bool CanExecuteOk()
        {
            return true;
        }

        /// <summary>
        /// Call this method to execute the Ok command
        /// </summary>
        protected virtual void ExecuteOk()
        {
            // Setting DialogResult closes the dialog; the method is virtual so derived About views
            // can add work on OK.
            DialogResult = true;
        }

        /// <summary>
        /// Gets the market version shown in the title, or a placeholder when none is set
        /// </summary>
        /// <returns></returns>
        private string GetMarketVersionString()
        {
            string marketVersion = phoenixVersion.Value.TitleMarketVersion;
            // "20XX.X" is shown in place of an empty title version, and both
            // MedicalDeviceDescription and UdiVersion use this.
            return string.IsNullOrEmpty(marketVersion) ? "20XX.X" : marketVersion;
        }

        #endregion
    }
}
