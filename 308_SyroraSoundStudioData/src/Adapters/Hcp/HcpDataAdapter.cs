/*
 * Converts the application-level settings record between its stored model and its observable form,
 * in both directions. Each direction copies the scalar settings one to one. It then hands the four
 * scene lists (favorites, recent, saved and beaming settings) to a SceneAdapter built per call
 * from the injected factory with the preset flag off. Loading drops references whose scene is not
 * in the repository, while saving writes one reference per observable entry. Change tracking is
 * switched on only at the end of loading.
 */
using JetBrains.Annotations;

using Syrora.SoundStudio.Data.Observables.Hcp;
using Syrora.SoundStudio.Model.Hcp;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data.Adapters.Hcp {
    [Component]
    internal class HcpDataAdapter {
        /// <summary>
        /// Creates an adapter bound to a given repository; the scene adapter factory is the other
        /// constructor argument and is not part of this delegate.
        /// </summary>
        public delegate HcpDataAdapter Factory([NotNull] IDataRepository repository);

        private readonly IDataRepository repository;
        private readonly SceneAdapter.Factory sceneAdapterFactory;

        public HcpDataAdapter([NotNull] IDataRepository repository, [NotNull] SceneAdapter.Factory sceneAdapterFactory) {
            this.sceneAdapterFactory = sceneAdapterFactory;
            this.repository = repository;
        }

        public ObservableHcpData ModelToObservable(HcpDataModel data) {
            if(data == null) {
                return null;
            }

            var hcpData = new ObservableHcpData {
                ShowWelcomeScreen = data.ShowWelcomeScreen,
                ShowSetupScreen = data.ShowSetupScreen,
                AutoplayScenes = data.AutoplayScenes,
                LoopScenes = data.LoopScenes,
                ApplicationCulture = data.ApplicationCulture,
                DefaultImportSoundsPath = data.DefaultImportSoundsPath,
                ContentCulture = data.ContentCulture,
                SceneListenerDirectedUp = data.SceneListenerDirectedUp,
                SceneUnits = data.SceneUnits,
                WindowState = data.WindowState
            };

            // Scene references only need the repository lookup, so the preset flag is passed as
            // false; each entry whose RefId has no scene in the repository is left out of the
            // target list.
            var sceneAdapter = sceneAdapterFactory(this.repository, false);
            sceneAdapter.ModelReferencesToObservable(data.FavoriteScenes, hcpData.FavoriteScenes);
            sceneAdapter.ModelReferencesToObservable(data.RecentScenes, hcpData.RecentScenes);
            sceneAdapter.ModelReferencesToObservable(data.SavedScenes, hcpData.SavedScenes);
            sceneAdapter.ModelReferencesToObservable(data.BeamingSettings, hcpData.BeamingSettings);

            // Placed after every property and list is filled, so all the copying above happens
            // before tracking begins.
            hcpData.IsTrackingChanges = true; // now starts monitoring changes

            return hcpData;
        }



        public HcpDataModel ObservableToModel(ObservableHcpData data) {
            if(data == null) {
                return null;
            }


            var hcpDataModel = new HcpDataModel {
                ShowWelcomeScreen = data.ShowWelcomeScreen,
                ShowSetupScreen = data.ShowSetupScreen,
                AutoplayScenes = data.AutoplayScenes,
                LoopScenes = data.LoopScenes,
                DefaultImportSoundsPath = data.DefaultImportSoundsPath,
                ApplicationCulture = data.ApplicationCulture,
                ContentCulture = data.ContentCulture,
                SceneListenerDirectedUp = data.SceneListenerDirectedUp,
                SceneUnits = data.SceneUnits,
                WindowState = data.WindowState
            };

            // The callee clears each target list before adding to it, so the four lists on the new
            // model must already exist; null entries in an observable list become null references.
            var sceneAdapter = sceneAdapterFactory(this.repository, false);

            sceneAdapter.ObservablesToModelReference(data.FavoriteScenes, hcpDataModel.FavoriteScenes);
            sceneAdapter.ObservablesToModelReference(data.RecentScenes, hcpDataModel.RecentScenes);
            sceneAdapter.ObservablesToModelReference(data.SavedScenes, hcpDataModel.SavedScenes);
            sceneAdapter.ObservablesToModelReference(data.BeamingSettings, hcpDataModel.BeamingSettings);

            return hcpDataModel;
        }
    }
}
