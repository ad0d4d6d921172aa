using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Small banner with a severity, the one IMiniBanner describes (written from its callers, 179's DemoFlexWizardViewModel
    /// and ReprescribeSettingsViewModel, which set Id, Severity and LabelKey).
    /// </summary>
    public class MiniBanner : UIDataItem, IMiniBanner
    {
        public Severity Severity
        {
            get => GetBackingValue<Severity>();
            set => SetBackingValue(value);
        }
    }
}
