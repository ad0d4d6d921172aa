/*
 * Builds two fixed lists of localization label keys that describe which settings carry over in a
 * transfer and which do not. Each entry is a UIDataItem that sets only its LabelKey.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    public class DemoManagerTransferKeys
    {
        public UICollection<UIDataItem> NonTransferableSettingsList { get; }
        public UICollection<UIDataItem> TransferableSettingsList { get; }

        public DemoManagerTransferKeys()
        {
            // Five keys are marked as not transferable, and the collection holds them in the order
            // written here.
            NonTransferableSettingsList = new UICollection<UIDataItem>
            {
                new UIDataItem { LabelKey = "String.DemoManager.TransferInfo.FeedbackMeasurements" },
                new UIDataItem { LabelKey = "String.DemoManager.TransferInfo.In-SituAudiometryResults" },
                new UIDataItem { LabelKey = "String.DemoManager.TransferInfo.SettingsNotAvailableInTheChosenPerformanceLevel" },
                new UIDataItem { LabelKey = "String.DemoManager.TransferInfo.SettingsThatCannotBeTransferredAccurately" },
                new UIDataItem { LabelKey = "String.DemoManager.TransferInfo.TrialPeriodData" }
            };

            // The transferable list holds a single key.
            TransferableSettingsList = new UICollection<UIDataItem>
            {
                new UIDataItem { LabelKey = "String.DemoManager.TransferInfo.AllSettingsWithTheSameValuesInBoth" }
            };
        }
    }
}
