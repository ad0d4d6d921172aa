/*
 * Detection step contract: the observed instruments, the messages shown beside them, and whether
 * detection is running, on top of the wireless flag.
 */
using System.ComponentModel;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface IDetectionStepViewModel : IOneWindowMediumDependentStepViewModel, INotifyPropertyChanged
    {
        IReadOnlyNotifiableObservableCollection<InstrumentData> Instruments { get; }

        UICollection<Message> Messages { get; }

        bool IsDetecting { get; }
    }
}
