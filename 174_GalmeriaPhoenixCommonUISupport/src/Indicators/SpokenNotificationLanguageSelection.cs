/*
 * Presents the spoken-notification language as a per-side selection list. When the upload feature
 * is on and the selection check for version 7.2 passes, the current language is read from the DDU
 * package information for the session. In that case, choosing a language opens the upload dialog
 * instead of setting it directly. Otherwise, reads and writes go through the spoken notification
 * manager. A corrupt package is reported as a sentinel value, which the base list turns into an
 * extra "not available" entry.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Utility;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    [Export(typeof(SpokenNotificationLanguageSelection))]
    public class SpokenNotificationLanguageSelection : SpokenNotificationSelectionBase
    {
        private const string UploadSpokenNotificationDialog = nameof(UploadSpokenNotificationDialog);
        /// <summary>
        /// Read only on the package path, in GetSelectedValue.
        /// </summary>
        private readonly Lazy<ISpokenNotificationDduPackageManager> spokenNotificationDduPackageManager;
        private readonly Lazy<IViewController> viewController;
        private const string NotAvailableKey = "NotAvailable";
        /// <summary>
        /// Serves both as the ConflictId that marks a corrupt package and as the sentinel that
        /// GetSelectedValue returns for it. TryInsertNotAvailable recognises that sentinel.
        /// </summary>
        private const string LanguagePackageCorruptKey = "LanguagePackageCorrupt";

        [ImportingConstructor]
        public SpokenNotificationLanguageSelection(
            StrictSide side,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISpokenNotificationManager> spokenNotificationManager,
            Lazy<ISpokenNotificationDduPackageManager> spokenNotificationDduPackageManager,
            Lazy<IConnectManager> connectManager,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IViewController> viewController)
            : base(side, fittingSupport, selectionSupport, spokenNotificationManager, connectManager, featureTogglesConfiguration, eventAggregator)
        {
            this.spokenNotificationDduPackageManager = spokenNotificationDduPackageManager;
            this.viewController = viewController;
            Id = "SpokenNotification.Language";
            LabelKey = "String.Indicators." + Id;
        }

        [ImportingFactory]
        public delegate SpokenNotificationLanguageSelection Factory(StrictSide side);
        protected override string InfoIconId => "SpokenNotification.Language.InfoIcon";

        protected override void UpdateInfoIcon()
        {
            // The icon shows only in a binaural selection where this side's instrument is
            // connected. Its description depends on whether the opposite side is connected too.
            // For example, with the left side connected and the right side not, the
            // OneSideConnected description is used.
            if (SelectionSupport.Value.IsBinaural && IsInstrumentConnected(Side))
            {
                InfoIcon.IsAvailable = true;
                InfoIcon.DescriptionKey = IsInstrumentConnected(Side.Flip()) ?
                    "String.Indicators.SpokenNotification.LanguageSelector.InfoIcon.Description" :
                    "String.Indicators.SpokenNotification.LanguageSelector.InfoIcon.Description.OneSideConnected";
                return;
            }

            InfoIcon.IsAvailable = false;
        }

        protected override IEnumerable<string> GetSupportedValues()
        {
            return SpokenNotificationManager.Value.GetSupportedLanguages();
        }

        protected override void SetValue(string value)
        {
            if (FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.UploadSpokenNotifications)
                && SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 2)))
            {
                // The chosen language is handed to the dialog as its argument. The dialog is not
                // opened a second time if it is already among the active views.
                if (!viewController.Value.IsInActiveViews(UploadSpokenNotificationDialog))
                    viewController.Value.ActivateView(UploadSpokenNotificationDialog, null, value);
            }
            else
            {
                SpokenNotificationManager.Value.SetLanguage(FittingSupport.Value.SessionId, Side, value);
            }
        }

        protected override string GetSelectedValue()
        {
            if (FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.UploadSpokenNotifications)
                && SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 2)))
            {
                // A package is reported as corrupt before its language is considered. For example,
                // if ConflictId equals "LanguagePackageCorrupt", the sentinel is returned whatever
                // Language holds.
                Sideable<SpokenNotificationPackage> spokenNotificationPackages = spokenNotificationDduPackageManager.Value.GetSpokenNotificationPackageInformation(FittingSupport.Value.SessionId);
                if (spokenNotificationPackages != null && spokenNotificationPackages.HasSide(Side))
                    return spokenNotificationPackages.Value(Side).ConflictId == LanguagePackageCorruptKey
                        ? LanguagePackageCorruptKey
                        : spokenNotificationPackages.Value(Side).Language;

                // When there is no package information for this side, the empty result makes the
                // base class show the list disabled with no selection.
                return string.Empty;
            }

            return SpokenNotificationManager.Value.GetSelectedLanguage(FittingSupport.Value.SessionId, Side);
        }

        protected override string TryInsertNotAvailable(string selectedValue, IList<UICommand> controlCommands)
        {
            if (!IsLanguagePackageCorrupt(selectedValue))
                return null;

            // The no-op command is inserted at index 0, so it heads the list. The returned id
            // tells the base class to select this entry rather than match the sentinel against the
            // languages.
            controlCommands.Insert(0, new UICommand(() => { })
            {
                Id = NotAvailableKey,
                LabelKey = "String.Indicators.SpokenNotification.Language.NotAvailable"
            });

            return NotAvailableKey;
        }

        private static bool IsLanguagePackageCorrupt(string selectedValue)
        {
            return selectedValue == LanguagePackageCorruptKey;
        }
    }
}
