/*
 * A headered message step for expected instruments not found, with a Cancel action.
 */
using System.ComponentModel;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface IExpectedInstrumentsNotFoundStepViewModel : IHeaderedControlOneWindowStepViewModel,
        INotifyPropertyChanged
    {
        void Cancel();
    }
}
