using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Containers;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Infrastructure.Windows
{
    /// <summary>
    /// Holds view model used by the <see cref="MainWindow" />
    /// </summary>
    [Component(lifeCycle: Lifecycle.Singleton, ownership: Ownership.External)]
    public sealed class MainWindowVm : ReactiveObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowVm" /> class.
        /// </summary>
        /// <param name="mainContainer">The main container <see cref="MainContainerVm" /></param>
        public MainWindowVm(MainContainerVm mainContainer)
        {
            this.MainContainer = new ViewModelPresenterContract(mainContainer);
        }

        /// <summary>
        /// Wraps the main container so views can present it; MainWindow casts its ViewModel back to
        /// MainContainerVm when closing.
        /// </summary>
        public ViewModelPresenterContract MainContainer { get; }

        /// <summary>
        /// Turns on the Ctrl+Alt(+Shift)+digit screenshot hotkeys in MainWindow.
        /// </summary>
        public bool EnableScreenshotsGeneration { get; set; }
    }
}
