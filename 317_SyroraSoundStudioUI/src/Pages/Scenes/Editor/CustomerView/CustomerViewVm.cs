/*
 * Decides what the customer view beams for the current scene: a picture, the scene location, or
 * nothing, depending on the scene's beam type kept by the settings manager. Assigning Scene hooks
 * its PropertyChanged so picture changes reach ScenePicture, which replaces the lazily built image
 * source, reloads the thumbnail and raises ContentToBeam. Changing BeamType stops beaming, stores
 * the new type, raises notifications and starts beaming again; choosing Picture with no picture
 * opens the image dialog first. The shouldBeBeaming flag remembers a start request, so beaming
 * resumes when the beemer's CanBeam turns true. Dispose detaches the event handlers and the
 * settings subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs.ChooseImage;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Views.Player;
using ReactiveUI;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.CustomerView
{
    [Component(Lifecycle.Singleton, Ownership.External)]
    public sealed class CustomerViewVm : ReactiveObject, IDisposable
    {
        private readonly IHcpSettingsManager settingsManager;
        private readonly IDialogService dialogService;
        private readonly IScenePicturesLogic scenePicturesLogic;
        private static readonly Logger<CustomerViewVm> Logger = new NLogLogger<CustomerViewVm>();
        private readonly RelayCommand chooseImageCommand;
        private readonly ICustomerViewBeemer customerViewBeemer;
        private readonly IUserTrackingInfo userInfo;
        private readonly PlayerVm playerVm;
        /// <summary>
        /// Subscription to HcpData.SceneListenerDirectedUp changes, kept so Dispose can end it.
        /// </summary>
        private readonly IDisposable listenerDirectedUpSettingUpdated;

        private ObservableScene scene;
        private ObservablePicture scenePicture;
        private SceneLocationVm sceneLocation;
        /// <summary>
        /// Lazy, so the full-size image is only requested when ContentToBeam is read in Picture
        /// mode; a new Lazy replaces it on every ScenePicture change.
        /// </summary>
        private Lazy<ILocalized<ImageSource>> scenePictureSource;
        private ILocalized<ImageSource> sceneThumbnailSource;
        /// <summary>
        /// True between StartBeaming and StopBeaming even if the beemer could not beam at the
        /// start; OnCustomerViewBeemerCanBeamChanged uses it to start beaming once that becomes
        /// possible.
        /// </summary>
        private bool shouldBeBeaming;

        public CustomerViewVm(IHcpSettingsManager settingsManager,
                              IDialogService dialogService,
                              IScenePicturesLogic scenePicturesLogic,
                              ICustomerViewBeemer customerViewBeemer,
                              IUserTrackingInfo userInfo,
                              PlayerVm playerVm)
        {
            this.settingsManager = settingsManager;
            this.dialogService = dialogService;
            this.scenePicturesLogic = scenePicturesLogic;
            this.customerViewBeemer = customerViewBeemer;
            this.userInfo = userInfo;
            this.playerVm = playerVm;

            customerViewBeemer.CanBeamChanged += OnCustomerViewBeemerCanBeamChanged;

            chooseImageCommand = new RelayCommand(async () => await ChooseImage());

            // SceneLocationListenerDirectedUp is derived from this setting, so every change of the
            // setting must re-raise it.
            listenerDirectedUpSettingUpdated =
                settingsManager.HcpData.ObservableForProperty(hd => hd.SceneListenerDirectedUp)
                               .Subscribe(x => this.RaisePropertyChanged(nameof(SceneLocationListenerDirectedUp)));
        }

        public BeamType BeamType
        {
            // The beam type is stored per scene in the settings manager, so the getter returns
            // whatever SetBeamType last stored for the current scene.
            get { return settingsManager.GetBeamType(scene); }
            set
            {
                // An equal value returns early, so re-binding the same type does not stop and
                // restart beaming. When Picture is chosen without a picture, ChangeBeamType stores
                // nothing yet, so raising BeamType here makes a bound selector read the unchanged
                // stored type again.
                if(settingsManager.GetBeamType(scene) == value) return;
                ChangeBeamType(value);
                this.RaisePropertyChanged(nameof(BeamType));
                this.RaisePropertyChanged(nameof(ContentToBeam));
            }
        }

        public bool CanBeam => customerViewBeemer.CanBeam;

        public ICommand ChooseImageCommand => chooseImageCommand;

        /// <summary>
        /// Fixed list of choices for a selector, in this order.
        /// </summary>
        public IEnumerable<BeamType> AllBeamTypes
        {
            get
            {
                yield return BeamType.Sound;
                yield return BeamType.Picture;
                yield return BeamType.DirectionalSound;
                yield return BeamType.VibrateSensor;
                yield return BeamType.SoundLocator;
            }
        }

        public object ContentToBeam
        {
            get
            {
                // Picture yields the image held by the localized wrapper, creating it on the first
                // read; VibrateSensor and DirectionalSound both beam SceneLocation; Sound,
                // SoundLocator and any other type beam null. Picture also gives null when no
                // ScenePicture was ever set or the wrapper is null.
                switch(BeamType)
                {
                    case BeamType.Picture:
                        return scenePictureSource?.Value?.Value;
                    case BeamType.VibrateSensor:
                    case BeamType.DirectionalSound:
                        return SceneLocation;
                    default:
                        return null;
                }
            }
        }

        public ObservableScene Scene
        {
            get { return scene; }
            set
            {
                if(scene != value)
                {
                    // The old scene's handler is removed first, so picture changes on a scene no
                    // longer shown cannot overwrite ScenePicture.
                    if(scene != null)
                    {
                        scene.PropertyChanged -= OnScenePropertyChanged;
                    }

                    scene = value;

                    if(scene != null)
                    {
                        scene.PropertyChanged += OnScenePropertyChanged;
                    }

                    // A null scene clears the picture as well.
                    ScenePicture = scene?.Picture;

                    this.RaisePropertyChanged(nameof(Scene));
                }
            }
        }

        public ObservablePicture ScenePicture
        {
            get { return scenePicture; }
            set
            {
                if(scenePicture != value)
                {
                    scenePicture = value;
                    this.RaisePropertyChanged(nameof(ScenePicture));

                    // Only detach when Value was created: reading Value on an uncreated Lazy would
                    // build the image source just to unsubscribe from it.
                    if(scenePictureSource != null && scenePictureSource.IsValueCreated)
                        scenePictureSource.Value.PropertyChanged -= OnScenePictureSourcePropertyChanged;
                    // CreateScenePictureSource runs on the first read of Value and subscribes to
                    // the new source at that point.
                    scenePictureSource =
                        new Lazy<ILocalized<ImageSource>>(
                            CreateScenePictureSource);

                    this.RaisePropertyChanged(nameof(ContentToBeam));

                    // Unlike the full image, the thumbnail is fetched at once; a null picture
                    // passes a null URI.
                    SceneThumbnailSource =
                        scenePicturesLogic.GetImageSourceFromPictureUri(scenePicture?.ThumbnailResourceUri);
                }
            }
        }

        public ILocalized<ImageSource> SceneThumbnailSource
        {
            get { return sceneThumbnailSource; }
            private set
            {
                sceneThumbnailSource = value;
                this.RaisePropertyChanged(nameof(SceneThumbnailSource));
            }
        }

        public SceneLocationVm SceneLocation
        {
            get { return sceneLocation; }
            set
            {
                if(value != sceneLocation)
                {
                    sceneLocation = value;
                    this.RaisePropertyChanged(nameof(SceneLocation));
                    this.RaisePropertyChanged(nameof(ContentToBeam));
                }
            }
        }

        public bool SceneLocationListenerDirectedUp
        {
            get
            {
                // VibrateSensor inverts the setting, so a stored true gives false; every other
                // beam type passes it through. ChangeBeamType re-raises this property because the
                // result depends on BeamType.
                return BeamType == BeamType.VibrateSensor ? !settingsManager.HcpData.SceneListenerDirectedUp : settingsManager.HcpData.SceneListenerDirectedUp;
            }

        }

        public PlayerVm StatisticsSource
        {
            get
            {
                return this.playerVm;
            }
        }

        public void StartBeaming()
        {
            // When the beemer cannot beam yet, only the flag is set; the CanBeamChanged handler
            // calls StartBeaming again once CanBeam becomes true.
            if(customerViewBeemer.CanBeam)
            {
                customerViewBeemer.StartBeaming(this);
            }
          
            shouldBeBeaming = true;

            Logger.TraceUser(userInfo.UserId, "Beaming", "Started", "UserActivity");
        }

        public void StopBeaming()
        {
            customerViewBeemer.StopBeaming();
            // Clearing the flag stops a later CanBeam change from restarting beaming.
            shouldBeBeaming = false;

            Logger.TraceUser(userInfo.UserId, "Beaming", "Stopped", "UserActivity");
        }

        public void Dispose()
        {
            customerViewBeemer.CanBeamChanged -= OnCustomerViewBeemerCanBeamChanged;

            // Same rule as in ScenePicture: an uncreated source was never subscribed.
            if(scenePictureSource != null && scenePictureSource.IsValueCreated)
                scenePictureSource.Value.PropertyChanged -= OnScenePictureSourcePropertyChanged;

            listenerDirectedUpSettingUpdated.Dispose();

            if(scene != null)
            {
                scene.PropertyChanged -= OnScenePropertyChanged;
                scene = null;
            }
        }

        #region Private methods

        private void ChangeBeamType(BeamType beamType)
        {
            // Picture without a picture opens the dialog first. The continuation runs on the
            // captured synchronization context after the dialog closes, whether confirmed or
            // cancelled; beaming is restarted in both cases, but the type is stored only if a
            // picture now exists, so a cancel keeps the previous type.
            if(beamType == BeamType.Picture && ScenePicture == null)
            {
                ChooseImage().ContinueWith(_ =>
                {
                    StopBeaming();
                    if(ScenePicture != null)
                    {
                        settingsManager.SetBeamType(scene, BeamType.Picture);
                        this.RaisePropertyChanged(nameof(BeamType));
                        this.RaisePropertyChanged(nameof(SceneLocationListenerDirectedUp));
                    }
                    StartBeaming();
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // Beaming stops before the type is stored and starts again after, so the beemer
                // starts over with the new ContentToBeam.
                StopBeaming();
                settingsManager.SetBeamType(scene, beamType);
                this.RaisePropertyChanged(nameof(BeamType));
                this.RaisePropertyChanged(nameof(SceneLocationListenerDirectedUp));
                this.RaisePropertyChanged(nameof(ContentToBeam));
                StartBeaming();
            }
        }

        private void OnScenePictureSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value changes matter, because ContentToBeam returns that Value.
            if(e.PropertyName == nameof(ILocalized<ImageSource>.Value))
            {
                this.RaisePropertyChanged(nameof(ContentToBeam));
            }
        }

        private async Task ChooseImage()
        {
            // The dialog view model is disposed once the dialog has closed.
            using(ChooseImageDialogVm chooseImageDialogVm = new ChooseImageDialogVm(Scene, scenePicturesLogic))
            {
                DialogResult dialogResult = await dialogService.ShowDialog(chooseImageDialogVm);
                if(dialogResult == DialogResult.OK)
                {
                    // ScenePicture is set before Scene.Picture; if the scene then raises
                    // PropertyChanged for Picture, OnScenePropertyChanged assigns the same value,
                    // which the ScenePicture setter ignores.
                    ScenePicture = chooseImageDialogVm.SelectedPicture.ScenePicture;
                    Scene.Picture = ScenePicture;
                }
                else
                {
                    // On cancel the stored type is unchanged, so the selector is told to read it
                    // again.
                    this.RaisePropertyChanged(nameof(BeamType));
                }
            }
        }

        private void OnScenePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(ObservableScene.Picture))
                ScenePicture = scene.Picture;
        }

        private ILocalized<ImageSource> CreateScenePictureSource()
        {
            ILocalized<ImageSource> sceneSource = scenePicturesLogic.GetImageSourceFromPictureUri(scenePicture?.ResourceUri);
            // This subscription is undone by the ScenePicture setter and Dispose, both of which
            // check IsValueCreated first.
            if(sceneSource != null)
                sceneSource.PropertyChanged += OnScenePictureSourcePropertyChanged;
            return sceneSource;
        }

        private void OnCustomerViewBeemerCanBeamChanged(object sender, EventArgs e)
        {
            // CanBeam only forwards the beemer's value, so its change has to be raised here.
            this.RaisePropertyChanged(nameof(CanBeam));

            if(customerViewBeemer.CanBeam && shouldBeBeaming)
            {
                StartBeaming();
            }
        }

        #endregion Private methods
    }
}
