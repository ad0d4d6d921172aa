/*
 * Declares a manager of scenes open for editing. It exposes them as a list of ISceneEditorVm with
 * one CurrentScene, and reports changes through INotifyPropertyChanged. Edit and EditNewScene take
 * SceneEditOptions, a [Flags] enum whose values combine, so Activate | Play passes 5. EditNewScene
 * hands back an ObservableScene, and the manager is disposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data.Models;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Integration;
using Syrora.SoundStudio.Integration.Integrators;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.SoundStatistics.Interfaces;
using Syrora.SoundStudio.UI.Infrastructure;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Services
{
    public interface IEditedScenesManager : INotifyPropertyChanged, IDisposable
    {
        IList<ISceneEditorVm> Scenes { get; }

        ISceneEditorVm CurrentScene { get; }

        bool IsFirstAccess { get; }

        bool IsEmpty { get; }

        void Remove(ObservableScene scene);

        void Edit(ObservableScene scene, SceneEditOptions options);

        ObservableScene EditNewScene(SceneEditOptions options);

        void Initialize();

    }
}
