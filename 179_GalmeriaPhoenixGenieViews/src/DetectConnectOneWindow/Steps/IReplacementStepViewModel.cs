/*
 * Replacement step contract: lists instruments, flags when more were detected than there are
 * replacement instruments, and takes the observable selection plus update and DemoFlex commands.
 */
using System.ComponentModel;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface IReplacementStepViewModel : IOneWindowStepViewModel, INotifyPropertyChanged
    {
        IReadOnlyNotifiableObservableCollection<InstrumentData> Instruments { get; }

        bool IsMoreDetectedThanReplacementInstruments { get; }

        void Configure(ObservableSideable<IInstrumentData> selection, IUICommand updateCommand,
            IUICommand demoFlexCommand);
    }
}
