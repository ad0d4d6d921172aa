/*
 * Contract for the step shown when the selected instruments conflict.
 */
using System;
using System.ComponentModel;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface ISelectedInstrumentsConflictStepViewModel : IOneWindowStepViewModel, INotifyPropertyChanged
    {
        int InstrumentsCount { get; }

        ReadOnlySideable<ConnectConflictType[]> ConnectionConflicts { get; }

        /// <summary>
        /// Receives the current selection, the shared list of side-less statuses, the update and
        /// DemoFlex commands, the conflicts for each side and a callback; InstrumentsCount and
        /// ConnectionConflicts then describe the conflict.
        /// </summary>
        void Setup(ObservableSideable<IInstrumentData> currentSelection,
            ClearAwareObservableCollection<ConnectDetectStatus> sidelessStatusList, IUICommand updateCommand,
            IUICommand demoFlexCommand, ReadOnlySideable<ConnectConflictType[]> conflicts, Action callback);
    }
}
