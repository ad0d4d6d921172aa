/*
 * Drives the welcome slideshow over a fixed list of fifteen slides, starting on the first one.
 * Callers can jump straight to a slide or step to the previous or next slide through three
 * commands. Every move goes through OnChangeSlideCommand, which sets CurrentSlide and then
 * refreshes the previous and next commands, so their enabled state follows the position in the
 * list. The slides list and the currentSlide field are the shared state that every handler and
 * predicate reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Windows.WelcomeScreen
{
    [Component(ownership: Ownership.External)]
    public sealed class SlideshowVm : ViewModel
    {
        /// <summary>
        /// Backing field for CurrentSlide; the navigation handlers and the can-execute predicates
        /// read it directly.
        /// </summary>
        private SlideVm currentSlide;

        /// <summary>
        /// Filled once in the constructor and never reassigned; its order is the navigation order.
        /// </summary>
        private readonly List<SlideVm> slides;

        public SlideshowVm()
        {
            slides = CreateTestSlideshows();
            // First() throws on an empty list, but the list built here always holds fifteen
            // slides.
            currentSlide = slides.First();
            ChangeSlideCommand = new RelayCommand<SlideVm>(OnChangeSlideCommand);
            // The predicates are paired with the handlers, and OnChangeSlideCommand raises
            // CanExecuteChanged on both commands after each move.
            ChangeSlideToPreviousCommand = new RelayCommand(OnChangeSlideToPreviousCommand, CanChangeSlideToPreviousCommand);
            ChangeSlideToNextCommand = new RelayCommand(OnChangeSlideToNextCommand, CanChangeSlideToNextCommand);
        }

        public SlideVm CurrentSlide
        {
            get { return currentSlide; } 
            // Assigning CurrentSlide directly skips the RaiseCanExecuteChanged calls that
            // OnChangeSlideCommand makes.
            set { this.RaiseAndSetIfChanged(ref currentSlide, value); }
        }

        /// <summary>
        /// Returns the list instance itself, not a copy.
        /// </summary>
        public List<SlideVm> Slides
        {
            get { return slides; }
        }

        public RelayCommand<SlideVm> ChangeSlideCommand { get; }

        public RelayCommand ChangeSlideToPreviousCommand { get; }

        public RelayCommand ChangeSlideToNextCommand { get; }

        /// <summary>
        /// This is the single path for changing slides. The slide is not checked against the list,
        /// and the step handlers then use IndexOf. For example, with a slide outside the list,
        /// IndexOf gives -1, so next moves to index 0 and previous stops at -2.
        /// </summary>
        private void OnChangeSlideCommand(SlideVm newSlide)
        {
            CurrentSlide = newSlide;
            ChangeSlideToPreviousCommand.RaiseCanExecuteChanged();
            ChangeSlideToNextCommand.RaiseCanExecuteChanged();
        }

        private bool CanChangeSlideToPreviousCommand()
        {
            // Compares by reference: previous is enabled on every slide except the first.
            return slides.First() != currentSlide;
        }

        private void OnChangeSlideToNextCommand()
        {
            // The variable holds the target index. For example, on the last slide (index 14) it
            // becomes 15, equal to Count, so the handler returns. On index 3 it moves to index 4.
            var currentSlideIndex = slides.IndexOf(currentSlide) + 1;

            if (currentSlideIndex >= slides.Count)
                return;
            
            var previousSlide = slides[currentSlideIndex];
            OnChangeSlideCommand(previousSlide);
        }

        private bool CanChangeSlideToNextCommand()
        {
            // Next is enabled on every slide except the last, compared by reference.
            return slides.Last() != currentSlide;
        }

        private void OnChangeSlideToPreviousCommand()
        {
            // For example, on the first slide the target becomes -1, so the handler returns
            // without moving.
            var currentSlideIndex = slides.IndexOf(currentSlide) - 1;

            if (currentSlideIndex < 0)
                return;

            var previousSlide = slides[currentSlideIndex];
            OnChangeSlideCommand(previousSlide);
        }

        /// <summary>
        /// Each slide pairs a localized title and description from
        /// WelcomeSlideshowResources.Current with image bytes from BinaryFilesResources.Current.
        /// All are read once, when the view model is constructed.
        /// </summary>
        private static List<SlideVm> CreateTestSlideshows()
        {
            return new List<SlideVm>
            {
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide01_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide01_Description, BinaryFilesResources.Current.Slide1),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide02_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide02_Description, BinaryFilesResources.Current.Slide2),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide03_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide03_Description, BinaryFilesResources.Current.Slide3),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide04_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide04_Description, BinaryFilesResources.Current.Slide4),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide05_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide05_Description, BinaryFilesResources.Current.Slide5),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide06_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide06_Description, BinaryFilesResources.Current.Slide6),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide07_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide07_Description, BinaryFilesResources.Current.Slide7),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide08_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide08_Description, BinaryFilesResources.Current.Slide8),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide09_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide09_Description, BinaryFilesResources.Current.Slide9),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide10_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide10_Description, BinaryFilesResources.Current.Slide10),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide11_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide11_Description, BinaryFilesResources.Current.Slide11),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide12_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide12_Description, BinaryFilesResources.Current.Slide12),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide13_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide13_Description, BinaryFilesResources.Current.Slide13),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide14_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide14_Description, BinaryFilesResources.Current.Slide14),
                new SlideVm(WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide15_Title, WelcomeSlideshowResources.Current.WelcomeSlideshow_Slide15_Description, BinaryFilesResources.Current.Slide15)
            };
        }
    }
}
