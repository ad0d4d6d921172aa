/*
 * Declares what a scene editor view model offers to its view and its callers. It has commands for
 * dropping, duplicating and removing foreground sounds and for resetting and saving the scene, and
 * flags for the scene's state and for drag feedback. It also exposes the selected and available
 * background sounds with their volume and mute, and a localized title, tooltip and thumbnail. The
 * scene and its listener placement are exposed read-only as ObservableScene and SceneLocationVm.
 * Callers drive it through OnOpen, OnClose, Activate, Reload, Detach and Dispose; the interface
 * itself fixes no order among these calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Autofac;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Observables.Hcp;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs.ResetScene;
using Syrora.SoundStudio.UI.Dialogs.SaveScene;
using Syrora.SoundStudio.UI.Helpers;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Logic;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor.BackgroundSelector;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor.CustomerView;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    public interface ISceneEditorVm
    {
        ICommand DropCommand { get; }

        ICommand DragOverCommand { get; }

        /// <summary>
        /// Both sound commands are typed to take the SoundLocationVm they act on as their
        /// parameter.
        /// </summary>
        RelayCommand<SoundLocationVm> DuplicateCommand { get; }

        RelayCommand<SoundLocationVm> RemoveCommand { get; }

        CustomerViewVm CustomerView { get; }

        bool DroppingAfter { get; set; }

        bool IsPlaceholder { get; set; }

        bool DroppingBefore { get; set; }

        ICommand ResetSceneCommand { get; }

        ICommand SaveSceneCommand { get; }

        bool IsFavorite { get; set; }

        bool IsDirty { get; }

        bool IsSaved { get; }

        bool IsPreset { get; }

        bool IsFirst { get; set; }

        bool IsSaveWarningConfirmed { get; set; }

        ObservableScene Scene { get; }

        SceneLocationVm SceneLocation { get; }

        bool ListenerDirectedUp { get; }

        bool ShowSaveWarning { get; }

        /// <summary>
        /// An IReactiveDerivedList is a read-only projection that ReactiveUI keeps in step with its
        /// source list, so callers observe it rather than add to it.
        /// </summary>
        IReactiveDerivedList<SoundLocationVm> ForegroundSounds { get; }

        bool IsLibraryVisible { get; set; }

        bool IsSoundListVisible { get; set; }

        SoundLocationVm SelectedForegroundSound { get; set; }

        bool IndicateNotSelectedBackground { get; set; }

        BackgroundSelectorVm SelectedBackgroundSound { get; set; }

        double BackgroundSoundVolume { get; set; }

        bool BackgroundSoundIsMuted { get; set; }

        IEnumerable<BackgroundSelectorVm> AvailableBackgroundSounds { get; }

        Guid Id { get; }

        /// <summary>
        /// Title is editable localized text, while ToolTip and ThumbnailResourceUri are read-only
        /// localized values.
        /// </summary>
        IEditableLocalized<string> Title { get; }

        ILocalized<string> ToolTip { get; }

        ILocalized<Uri> ThumbnailResourceUri { get; }

        bool MovementStarted { get; }

        void OnOpen();

        void OnClose();

        void Detach();

        /// <summary>
        /// Dispose is declared here directly; the interface does not extend IDisposable, so a using
        /// statement cannot take this type.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Completes with a bool result; withWarning is false when omitted.
        /// </summary>
        Task<bool> SaveScene(bool withWarning = false);

        void Activate(bool forcePlay);

        void Reload();

    }
}
