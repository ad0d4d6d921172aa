/*
 * Page view model that shows either a scene library part or a scene editor part, exposing each
 * through a presenter contract. The page's OnOpen and OnClose open or close only the part matching
 * the current mode. Switching IsEditor closes the outgoing part, opens the incoming one and logs
 * the switch. On open, the edited scenes manager is first initialized if this is its first access.
 */
using System.Reactive.Disposables;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor;
using Syrora.SoundStudio.UI.Pages.Scenes.Library;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Pages.Scenes
{
    [Component(Lifecycle.Transient, Ownership.External)]
    public sealed class ScenesPageVm : LifetimeAwareViewModel
    {
        private static readonly Logger<ScenesPageVm> Logger = new NLogLogger<ScenesPageVm>();

        private readonly ScenesLibraryPartVm scenesLibraryPartVm;
        private readonly ScenesEditorPartVm scenesEditorPartVm;
        private readonly IUserTrackingInfo userInfo;
        private readonly IEditedScenesManager manager;


        private bool isEditor;

        public ScenesPageVm(
            ScenesLibraryPartVm scenesLibraryPartVm,
            ScenesEditorPartVm scenesEditorPartVm,
            IUserTrackingInfo userInfo,
            IEditedScenesManager manager)
        {
            this.scenesLibraryPartVm = scenesLibraryPartVm;
            this.scenesEditorPartVm = scenesEditorPartVm;
            this.userInfo = userInfo;
            this.manager = manager;
            LibraryPartVm = new ViewModelPresenterContract(scenesLibraryPartVm);
            EditorPartVm = new ViewModelPresenterContract(scenesEditorPartVm);
        }

        public bool IsEditor
        {
            get { return isEditor; }
            set
            {
                // Skips the close/open/log sequence when the mode is unchanged, so a part is never
                // opened twice.
                if (value == isEditor) return;

                if (value)
                {
                    scenesLibraryPartVm.OnClose();
                    scenesEditorPartVm.OnOpen();
                    Logger.TraceUser(userInfo.UserId, "MyScenes mode switch", "To scene editor", "UserActivity");
                }
                else
                {
                    scenesEditorPartVm.OnClose();
                    scenesLibraryPartVm.OnOpen();                    
                    Logger.TraceUser(userInfo.UserId, "MyScenes mode switch", "To scene library", "UserActivity");
                }
                // The field changes only after the parts are switched, so both parts' OnOpen and
                // OnClose still see the old mode. Going from false to true, the library closes and
                // the editor opens, then isEditor becomes true and IsLibrary reads false.
                // IsLibrary gets its own notification because its value comes from isEditor.
                this.RaiseAndSetIfChanged(ref isEditor, value);
                this.RaisePropertyChanged(nameof(IsLibrary));
            }
        }

        public bool IsLibrary
        {
            get { return !isEditor; }
            // Setting IsLibrary to true sets IsEditor to false, running the same switch.
            set { IsEditor = !value; }
        }

        public ViewModelPresenterContract LibraryPartVm { get; }

        public ViewModelPresenterContract EditorPartVm { get; }

        public override void OnOpen()
        {
            base.OnOpen();
            // The manager is initialized before either part opens, so the opened part sees an
            // initialized manager.
            if (manager.IsFirstAccess)
            {
                manager.Initialize();
            }
            if(IsEditor)
            {
                scenesEditorPartVm.OnOpen();
            }
            else
            {
                scenesLibraryPartVm.OnOpen();
            }
            // Refreshes bindings on the mode, because opening does not go through the IsEditor
            // setter.
            this.RaisePropertyChanged(nameof(IsEditor));
        }

        public override void OnClose()
        {
            base.OnClose();
            if (IsEditor)
            {
                scenesEditorPartVm.OnClose();
            }
            else
            {
                scenesLibraryPartVm.OnClose();
            }
        }
    }
}
