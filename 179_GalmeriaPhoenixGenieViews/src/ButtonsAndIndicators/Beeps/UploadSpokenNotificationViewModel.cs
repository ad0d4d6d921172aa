/*
 * A view model for uploading spoken-notification language packages, built on a shared base class
 * that receives the view-model support, the package manager and the device provider. It overrides
 * two text hooks: one turns an upload state into a localized progress header, and the other builds
 * a localized title and message for the upload confirmation dialog.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Dialogs;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps
{
    /// <summary>
    /// Exported with IsSingleton set to false, so each import gets its own instance with its own
    /// progress header.
    /// </summary>
    [Export(typeof(UploadSpokenNotificationViewModel), IsSingleton = false)]
    public class UploadSpokenNotificationViewModel : UploadSpokenNotificationViewModelBase
    {
        [ImportingConstructor]
        public UploadSpokenNotificationViewModel(
            IViewModelSupport viewModelSupport
            , ISpokenNotificationDduPackageManager spokenNotificationDduPackageManager
            , ICommunicationDevicesProvider communicationDevicesProvider)
            : base(viewModelSupport, spokenNotificationDduPackageManager, communicationDevicesProvider)
        {
        }

        protected override void UpdateProgressTexts(string currentState)
        {
            // Only these three states set ProgressHeader; any other value, including null, leaves
            // the previous header unchanged.
            switch (currentState)
            {
                case "Updating":
                    ProgressHeader = PhoenixStringExtension.GetString("String.SpokenNotification.ProgressBar.ProgressText");
                    break;
                case "Success":
                    ProgressHeader = PhoenixStringExtension.GetString("String.SpokenNotification.ProgressBar.ProgressSuccess");
                    break;
                case "Failed":
                    ProgressHeader = PhoenixStringExtension.GetString("String.SpokenNotification.ProgressBar.ProgressError");
                    break;
            }
        }

        protected override (string, string) GetDialogText(string conflictId, string selectedLanguage, string hiLanguage)
        {
            var stringFormatTokens = new List<object>();
            string headerText;
            string dialogText;
            // Any conflictId other than NewPackageAvailable, including null, takes the
            // language-change path and gets the extra language token.
            if (conflictId == "NewPackageAvailable")
            {
                headerText = "String.SpokenNotification.UpdateLanguage.UpdateTitle";
                dialogText = "String.SpokenNotification.UpdateLanguage.NewVersion.Format(Duration)";
            }
            else
            {
                headerText = "String.SpokenNotification.UpdateLanguage.ChangeTitle";
                dialogText = "String.SpokenNotification.UpdateLanguage.ChangeLanguage.Format(Language.Duration)";
                // Adding the language before the duration puts it at format index 0 and the
                // duration at index 1, while for a new package the duration alone sits at index 0.
                stringFormatTokens.Add(PhoenixStringExtension.GetString("String.Indicators.SpokenNotification.Language." + selectedLanguage));
            }
            stringFormatTokens.Add(languageUploadDuration);
            var uploadDialogMessage = string.Format(PhoenixStringExtension.GetString(dialogText), stringFormatTokens.ToArray());

            // The tuple holds the localized title first and the formatted message second.
            return (PhoenixStringExtension.GetString(headerText), uploadDialogMessage);
        }
    }
}
