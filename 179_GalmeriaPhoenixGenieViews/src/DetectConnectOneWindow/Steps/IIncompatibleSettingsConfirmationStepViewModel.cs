/*
 * A headered message step that is given the incompatibility it confirms through Configure before
 * it is initialized.
 */
using System.ComponentModel;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface IIncompatibleSettingsConfirmationStepViewModel : IHeaderedControlOneWindowStepViewModel,
        INotifyPropertyChanged
    {
        void Configure(Incompatibility incompatibility);
    }
}
