/*
 * Keeps the ordered list of open scene editors, creates one per scene on demand, caps how many
 * unmodified editors stay open, and tracks which editor is current. Edit is the main entry: it
 * moves to the dispatcher thread, reuses or inserts an editor at the front, then applies the
 * Activate, BringToFront and Play flags. Initialize adds a placeholder editor once, and
 * RemoveEditor keeps it and steps around it when choosing the next current editor. Changes to the
 * player remote control's current scene are routed into Edit, and Dispose unhooks that handler and
 * disposes every editor.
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
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    public sealed class EditedScenesManager : ReactiveObject, IEditedScenesManager
    {
        private static readonly Logger<EditedScenesManager> Logger = new NLogLogger<EditedScenesManager>();

        /// <summary>
        /// Number of non-dirty editors kept when a new editor is inserted; clean editors past this
        /// count are closed, while dirty ones are neither counted nor closed.
        /// </summary>
        internal const int CleanScenesQueueLengthLimit = 10;

        private readonly ObservableScene.Factory observableSceneFactory;
        private readonly SceneEditorVm.Factory sceneEditorFactory;
        private readonly IUniqueTitleLogic logic;
        private readonly IIntegrationManager integrationManager;
        private readonly IPlayerRemoteControl playerRemoteControl;
        private readonly IStatisticsManager statisticsManager;
        private readonly IDispatcher dispatcher;
        private readonly IUserTrackingInfo userInfo;

        /// <summary>
        /// Editors in tab order, with index 0 as the front.
        /// </summary>
        private readonly ReactiveList<ISceneEditorVm> scenes;
        private ISceneEditorVm currentScene;
        /// <summary>
        /// Stays true until Initialize has added the placeholder editor.
        /// </summary>
        private bool firstAccess = true;

        public EditedScenesManager(
            ObservableScene.Factory observableSceneFactory,
            SceneEditorVm.Factory sceneEditorFactory,
            IUniqueTitleLogic logic,
            IIntegrationManager integrationManager,
            IDispatcher dispatcher,
            IUserTrackingInfo userInfo,
            IPlayerRemoteControl playerRemoteControl,
            IStatisticsManager statisticsManager)
        {
            this.sceneEditorFactory = sceneEditorFactory;
            this.observableSceneFactory = observableSceneFactory;
            this.logic = logic;
            this.integrationManager = integrationManager;
            this.playerRemoteControl = playerRemoteControl;
            this.statisticsManager = statisticsManager;
            this.dispatcher = dispatcher;
            this.userInfo = userInfo;

            scenes = new ReactiveList<ISceneEditorVm>();
            scenes
                .Changed
                .Subscribe(_ =>
                {
                    // After any list change, only the editor at index 0 gets IsFirst, so inserts,
                    // removals and moves keep the flag consistent.
                    for (int i = 0; i < scenes.Count; i++)
                        scenes[i].IsFirst = i == 0;
                });
            // Unsubscribed again in Dispose.
            this.playerRemoteControl.PropertyChanged += OnPlayerRemoteControlPropertyChanged;
        }

        public IList<ISceneEditorVm> Scenes => scenes;

        public ISceneEditorVm CurrentScene => currentScene;
        public bool IsFirstAccess => firstAccess;
        /// <summary>
        /// Also true for an empty list, since All over no items is true.
        /// </summary>
        public bool IsEmpty => Scenes.All(s => s.IsPlaceholder);

        public void Remove(ObservableScene scene)
        {
            ISceneEditorVm value = scenes.FirstOrDefault(x => x.Scene == scene);
            // Scenes that have no open editor are ignored.
            if (value == null)
                return;
            RemoveEditor(value);
        }

        public void Edit(ObservableScene scene, SceneEditOptions options)
        {
            // Calls from other threads re-enter this method through the dispatcher and return at
            // once, so the rest runs only on the dispatcher thread.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Dispatch<ObservableScene, SceneEditOptions>(Edit, scene, options);
                return;
            }

            // A null scene clears the current editor without changing the list.
            if (scene == null)
            {
                SetCurrentScene(null);
                return;
            }

            scene.IsOpenForEditing = true;
            ISceneEditorVm value = scenes.FirstOrDefault(x => x.Scene == scene);
            if (value == null)
            {
                value = sceneEditorFactory(scene);
                scene.IsTrackingChanges = true;
                scenes.Insert(0, value);

                // With the new editor at index 0 and, say, 12 clean editors, Skip keeps the first
                // 10 and removes the last 2; ToArray copies them first because Remove changes the
                // list during the loop, and RemoveEditor leaves the first placeholder in place.
                foreach (ISceneEditorVm nonDirtyDeck in
                            scenes.Where(s => !s.IsDirty)
                                    .Skip(CleanScenesQueueLengthLimit)
                                    .ToArray())
                {
                    Remove(nonDirtyDeck.Scene);
                }

                this.RaisePropertyChanged(nameof(Scenes));
            }

            // The flags are tested independently; BringToFront also makes the editor current.
            if ((options & SceneEditOptions.Activate) == SceneEditOptions.Activate)
                SetCurrentScene(value);
            if ((options & SceneEditOptions.BringToFront) == SceneEditOptions.BringToFront)
                BringToFront(value);

            // Activate runs for every call, with true only when the Play flag is set.
            value.Activate((options & SceneEditOptions.Play) == SceneEditOptions.Play);
        }

        public ObservableScene EditNewScene(SceneEditOptions options)
        {
            ObservableScene scene = observableSceneFactory();
            // The title is made unique among the open scenes, starting from the localized
            // new-scene template.
            scene.Title = logic.GetUnique(ScenesResources.Current.NewSceneNameTemplate.ToEditable(),
                scenes.Select(x => x.Scene));
            // Clearing the dirty state after setting the title keeps a new, untouched scene
            // counted as clean.
            scene.ResetIsDirty();
            scene.IsOpenForEditing = true;
            Edit(scene, options);

            return scene;
        }

        private void RemoveEditor(ISceneEditorVm scene)
        {
            // Null and the first placeholder editor are silently left alone.
            if (scene == null || scene == Scenes.FirstOrDefault(s => s.IsPlaceholder))
                return;

            int index = scenes.IndexOf(scene);
            if (index < 0)
                throw new Exception("INTERNAL ERROR: CAnnot find scene to remove in all scenes collection.");

            // The current editor is captured before removal so the choice of a successor can be
            // made afterwards.
            ISceneEditorVm current = CurrentScene;
            scenes.Remove(scene);

            scene.Detach();

            if (current == scene)
            {
                // Removing the current editor at index 3 selects index 2, the one before it;
                // removing index 0 selects the new index 0. If that is a placeholder, index 0
                // becomes 1, any other index steps back one, and the modulo wraps 1 to 0 when only
                // one editor is left.
                index = index == 0 ? index : index - 1;
                if (scenes[index].IsPlaceholder)
                {
                    if (index == 0)
                        index = 1;
                    else
                        index--;
                    index %= scenes.Count;
                }

                SetCurrentScene(scenes[index]);
            }
            // The editor is disposed only after a successor is chosen, then its scene is marked
            // closed and its statistics calculation dropped.
            scene.Dispose();

            scene.Scene.IsOpenForEditing = false;
            statisticsManager.RemoveCalculation(scene.Scene);
        }

        public void Dispose()
        {
            playerRemoteControl.PropertyChanged -= OnPlayerRemoteControlPropertyChanged;
            // Clearing the current editor first lets its OnClose run before it is disposed.
            SetCurrentScene(null);
            foreach (ISceneEditorVm scene in scenes.ToArray())
            {
                scene.Scene.IsOpenForEditing = false;
                scene.Dispose();
            }
        }

        public void Initialize()
        {
            // Runs only once; later calls do nothing.
            if (firstAccess)
            {
                currentScene = sceneEditorFactory(observableSceneFactory());
                currentScene.IsPlaceholder = true;
                scenes.Add(currentScene);
                firstAccess = false;
                this.RaisePropertyChanged(nameof(CurrentScene));
            }
        }

        private void SetCurrentScene(ISceneEditorVm scene)
        {
            // Setting the same editor again is a no-op, so OnClose, OnOpen and the integrator
            // messages are not repeated.
            if (currentScene == scene)
                return;
            currentScene?.OnClose();
            currentScene = scene;
            currentScene?.OnOpen();

            // A legacy integrator is sent the new caption, or null when no editor is current, and
            // a stopped message.
            if (integrationManager.CurrentIntegrator is ILegacyGenieInterfaceIntegrator integrator)
            {
                integrator.SendCaptionChangedMessage(currentScene?.Title?.Value);
                integrator.SendStoppedMessage();
            }
            currentScene?.Activate(false);
            this.RaisePropertyChanged(nameof(CurrentScene));
        }

        private void BringToFront(ISceneEditorVm sceneEditor)
        {
            int indexOf = scenes.IndexOf(sceneEditor);
            // An editor already at index 0, or not in the list, is not moved, but it is still made
            // current.
            if (indexOf > 0)
            {
                scenes.RemoveAt(indexOf);
                scenes.Insert(0, sceneEditor);
                this.RaisePropertyChanged(nameof(Scenes));
            }
            SetCurrentScene(sceneEditor);

            Logger.TraceUser(userInfo.UserId, "BringToFront", "Scene tab changed", "UserActivity");
        }

        private void OnPlayerRemoteControlPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts when PropertyName is CurrentScene, or null or empty, which signals that all
            // properties changed; a null current scene is ignored.
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != "CurrentScene")
                return;

            ObservableScene scene = playerRemoteControl.CurrentScene;
            if (scene != null)
                Edit(scene, SceneEditOptions.Activate);
        }
    }
}
