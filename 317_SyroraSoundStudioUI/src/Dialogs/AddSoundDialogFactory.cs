/*
 * Builds the localized confirmation dialogs for closing the add-sound page and for deleting
 * sounds, and turns the clicked button back into a DialogResult. Each method makes two buttons
 * that carry a DialogResult as their content and picks singular or plural text from a count. It
 * passes the header, message and buttons to the shared message dialog service. A continuation then
 * casts the returned button and yields its Content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Syrora.SoundStudio.Data.Models;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Dialogs
{
    [Component(Lifecycle.Singleton, Ownership.External)]
    public class AddSoundDialogFactory : IAddSoundDialogFactory
    {
        private readonly IMessageDialogService dialogs;

        public AddSoundDialogFactory(IMessageDialogService dialogs)
        {
            this.dialogs = dialogs;
        }

        /// <summary>
        /// Only a count above 1 selects the plural text, so 0 and 1 both get the singular form. For
        /// example, count 3 formats the plural message with 3. Discarding maps to OK and keeping on
        /// adding maps to Cancel.
        /// </summary>
        public Task<DialogResult> ShowClosePageDialog(int count)
        {
            var keepAdding = new MessageDialogButton<DialogResult>(SoundsResources.Current.ClosePageDialogKeepAddingFilesButtonText.Value, DialogResult.Cancel);
            var discardAdding = new MessageDialogButton<DialogResult>(SoundsResources.Current.ClosePageDialogDiscardAddingFilesButtonText.Value, DialogResult.OK);
            var headerText = SoundsResources.Current.ClosePageDialogHeaderText.Value;
            var messagePlural = SoundsResources.Current.ClosePageDialogMessagePluralText.Value;
            var messageSingular = SoundsResources.Current.ClosePageDialogMessageSingularText.Value;
            var message = string.Format(count > 1 ? messagePlural : messageSingular, count);

            return this.dialogs.ShowDialog(headerText, message, discardAdding, keepAdding).ContinueWith(t => ((MessageDialogButton<DialogResult>)t.Result).Content);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
        public Task<DialogResult> ShowDeleteSoundDialog(IEnumerable<ITitleModel> titles)
        {
            // Only exactly one title counts as single, so an empty sequence gets the plural
            // wording formatted with 0. Count() runs here and again when the message is formatted,
            // which is what the attribute above silences.
            var isSingle = titles.Count() == 1;

            var cancel = new MessageDialogButton<DialogResult>(SoundsResources.Current.DeleteSoundDialogCancelButtonText.Value, DialogResult.Cancel);
            var openScenes = new MessageDialogButton<DialogResult>(
                isSingle ? SoundsResources.Current.DeleteSoundDialogOpenScenesButtonSingularText.Value : SoundsResources.Current.DeleteSoundDialogOpenScenesButtonPluralText.Value,
                DialogResult.OK);

            var headerText = SoundsResources.Current.DeleteSoundDialogMessageHeaderText.Value;
            var messageSingular = SoundsResources.Current.DeleteSoundDialogMessageSingularText.Value;
            var messagePlural = SoundsResources.Current.DeleteSoundDialogMessagePluralText.Value;
            var message = string.Format(isSingle ? messageSingular : messagePlural, titles.Count());

            // The open-scenes button is passed first and maps to OK; cancel maps to Cancel.
            return this.dialogs.ShowDialog(headerText, message, openScenes, cancel).ContinueWith(t => ((MessageDialogButton<DialogResult>)t.Result).Content);
        }
    }
}
