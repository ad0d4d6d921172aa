/*
 * Builds the item shown after an upgrade outcome, choosing label and description resource keys by
 * whether the instrument settings can be restored; both choices share the same warning graphic.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade
{
    internal class OutcomeMessageItem : UIDataItem
    {
        private const string CanRestoreSettingsGraphicKey = "Private.Path.FirmwareUpgrade.Hi.Warning";
        private const string CanRestoreSettingsLabelKey = "String.FirmwareUpgrade.SuccessInstructionsHeader";
        private const string CanRestoreSettingsDescriptionKey = "String.FirmwareUpgrade.RewriteSessionData";

        private const string CannotRestoreSettingsGraphicKey = "Private.Path.FirmwareUpgrade.Hi.Warning";
        private const string CannotRestoreSettingsLabelKey = "String.FirmwareUpgrade.Important";
        private const string CannotRestoreSettingsDescriptionKey = "String.FirmwareUpgrade.ReturnToFactorySettingsWarning.UpdateFinished";

        public OutcomeMessageItem(bool canRestoreSettings)
        {
            // Keys are complete here and used as given, without the prefixing that StatusDataKeys
            // applies; true picks the instructions header and session-data text, false the
            // important notice and factory-settings warning.
            if (canRestoreSettings)
            {
                GraphicKey = CanRestoreSettingsGraphicKey;
                LabelKey = CanRestoreSettingsLabelKey;
                DescriptionKey = CanRestoreSettingsDescriptionKey;
            }
            else
            {
                GraphicKey = CannotRestoreSettingsGraphicKey;
                LabelKey = CannotRestoreSettingsLabelKey;
                DescriptionKey = CannotRestoreSettingsDescriptionKey;
            }
        }
    }
}
