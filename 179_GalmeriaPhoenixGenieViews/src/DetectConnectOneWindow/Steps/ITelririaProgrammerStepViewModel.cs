using System.ComponentModel;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    /// <summary>
    /// Shows the programmer's peer id before the detection or connection goes on through it (written from its callers,
    /// IStepCreator/StepCreator and TelririaProgrammerStepViewModel).
    /// </summary>
    public interface ITelririaProgrammerStepViewModel : IHeaderedControlOneWindowStepViewModel, INotifyPropertyChanged
    {
    }
}
