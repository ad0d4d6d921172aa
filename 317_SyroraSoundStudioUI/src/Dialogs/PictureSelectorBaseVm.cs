/*
 * Base view model for a dialog that picks a picture for a scene. The constructor fills the list
 * with tiles for the first five pictures the logic returns. GetAllPicturesCommand swaps in tiles
 * for every picture, reassigns the earlier selection, and then turns itself off. Dispose clears
 * both bound properties and disposes each tile in the list that was current at that moment.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.UI.Controls;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Dialogs
{
    public abstract class PictureSelectorBaseVm : DialogViewModel, IDisposable
    {
        /// <summary>
        /// Caps the initial list. For example, if the logic returns 12 pictures, only 5 tiles
        /// appear until the command loads the rest.
        /// </summary>
        private const int SuggestedPicturesCount = 5;
        private readonly RelayCommand getAllPicturesCommand;
        private readonly IScenePicturesLogic scenePicturesLogic;
        private readonly ObservableScene sceneToChooseTheImageFor;
        private PictureSelectorTileVm selectedPicture;
        private ObservableCollection<PictureSelectorTileVm> picturesToChooseFrom;
        /// <summary>
        /// Only ExecuteGetAllPicturesCommand sets this, and nothing clears it, so the command can
        /// run at most once per instance.
        /// </summary>
        private bool allPicturesAlreadyLoaded;

        protected PictureSelectorBaseVm(ObservableScene sceneToChooseTheImageFor,
            IScenePicturesLogic scenePicturesLogic)
        {
            this.sceneToChooseTheImageFor = sceneToChooseTheImageFor;
            this.scenePicturesLogic = scenePicturesLogic;

            getAllPicturesCommand = new RelayCommand(ExecuteGetAllPicturesCommand, CanExecuteGetAllPicturesCommand);

            PicturesToChooseFrom = GetSuggestedPictures();
        }

        public ICommand GetAllPicturesCommand => getAllPicturesCommand;

        public virtual PictureSelectorTileVm SelectedPicture
        {
            get { return selectedPicture; }
            set { this.RaiseAndSetIfChanged(ref selectedPicture, value); }
        }

        public ObservableCollection<PictureSelectorTileVm> PicturesToChooseFrom
        {
            get { return picturesToChooseFrom; }
            set { this.RaiseAndSetIfChanged(ref picturesToChooseFrom, value); }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Captured before the property is nulled, so the tiles can still be disposed after
                // bound views are told the list is gone.
                var pictures = PicturesToChooseFrom;

                PicturesToChooseFrom = null;
                SelectedPicture = null;

                if (pictures == null)
                {
                    return;
                }

                foreach (var picture in pictures)
                {
                    picture.Dispose();
                }
            }
        }

        private ObservableCollection<PictureSelectorTileVm> GetSuggestedPictures()
        {
            // Select is lazy and comes before Take, so only the first five tiles are actually
            // constructed.
            return new ObservableCollection<PictureSelectorTileVm>(scenePicturesLogic.GetAllPictures(sceneToChooseTheImageFor)
                                                                                .Select(picture => new PictureSelectorTileVm(picture, scenePicturesLogic.GetImageSourceFromPictureUri))
                                                                                .Take(SuggestedPicturesCount)
                                                                                .ToList());
        }

        private ObservableCollection<PictureSelectorTileVm> GetAllPictures()
        {
            return new ObservableCollection<PictureSelectorTileVm>(scenePicturesLogic.GetAllPictures(sceneToChooseTheImageFor)
                                                                                .Select(picture => new PictureSelectorTileVm(picture, scenePicturesLogic.GetImageSourceFromPictureUri))
                                                                                .ToList());
        }

        private void ExecuteGetAllPicturesCommand()
        {
            // Saved first because swapping the bound list may change SelectedPicture. The same
            // tile reference is assigned back afterwards.
            var selectedPictureBeforeUpdatingPicturesToChooseFrom = SelectedPicture;

            PicturesToChooseFrom = GetAllPictures();

            SelectedPicture = selectedPictureBeforeUpdatingPicturesToChooseFrom;
            allPicturesAlreadyLoaded = true;
            // Makes bound controls re-query CanExecute, which now returns false.
            getAllPicturesCommand.RaiseCanExecuteChanged();
        }

        private bool CanExecuteGetAllPicturesCommand()
        {
            return !allPicturesAlreadyLoaded;
        }
    }
}
