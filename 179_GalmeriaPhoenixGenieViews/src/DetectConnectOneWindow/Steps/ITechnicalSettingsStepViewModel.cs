using System.ComponentModel;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    /// <summary>
    /// Warns that an instrument is in its technical state before the connection goes on (written from its callers,
    /// IStepCreator/StepCreator and TechnicalSettingsStepViewModel).
    /// </summary>
    public interface ITechnicalSettingsStepViewModel : IHeaderedControlOneWindowStepViewModel, INotifyPropertyChanged
    {
    }
}
