/*
 * Shows a thumbnail list box and a show-more button defined in the markup. The control exposes as
 * dependency properties the thumbnail collection, the selected tile, a list title with its
 * visibility, and a command for loading more thumbnails. It forwards that command to the button.
 * It also publishes the list box's current width as a read-only property that follows its size
 * changes. Each tile wraps one scene picture and loads its thumbnail and full image lazily through
 * a supplied delegate.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autofac;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Application = System.Windows.Application;


namespace Syrora.SoundStudio.UI.Controls
{
    [ExcludeFromCodeCoverage]
    public partial class PictureSelector
    {
        public static readonly DependencyProperty ThumbnailsProperty = DependencyProperty.Register("Thumbnails",
            typeof(ObservableCollection<PictureSelectorTileVm>), typeof(PictureSelector));

        public static readonly DependencyProperty SelectedPictureProperty = DependencyProperty.Register("SelectedPicture",
         typeof(PictureSelectorTileVm), typeof(PictureSelector));

        public static readonly DependencyProperty ThumbnailsListTitleProperty = DependencyProperty.Register("ThumbnailsListTitle",
            typeof(string), typeof(PictureSelector));

        /// <summary>
        /// The change callback keeps the button's command in step with this property after
        /// construction.
        /// </summary>
        public static readonly DependencyProperty MoreThumbnailsCommandProperty = DependencyProperty.Register(
            "MoreThumbnailsCommand",
            typeof(ICommand),
            typeof(PictureSelector),
            new PropertyMetadata(null, OnMoreThumbnailsCommandPropertyChanged));

        /// <summary>
        /// The title stays hidden unless callers set this to visible.
        /// </summary>
        public static readonly DependencyProperty ThumbnailsListTitleVisibilityProperty =
            DependencyProperty.Register(
                "ThumbnailsListTitleVisibility",
                typeof(Visibility),
                typeof(PictureSelector),
                new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Registered read-only so that only this control can set the width, through the private
        /// key. Outside code can bind to it but cannot change it.
        /// </summary>
        private static readonly DependencyPropertyKey ThumbnailsListWidthPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "ThumbnailsListWidth",
                typeof(double),
                typeof(PictureSelector),
                new PropertyMetadata(0.0));
        public static readonly DependencyProperty ThumbnailsListWidthProperty = ThumbnailsListWidthPropertyKey.DependencyProperty;

        public PictureSelector()
        {
            InitializeComponent();
            // Before the first layout pass the list box has no actual width, so this starts at
            // zero and the size-changed handler supplies the real values.
            ThumbnailsListWidth = ThumbnailsListBox.ActualWidth;
            ThumbnailsListBox.SizeChanged += OnThumbnailsListBoxSizeChanged;

            // At construction the command property normally still holds its null default; values
            // set later arrive through the change callback.
            ShowMoreBtn.Command = MoreThumbnailsCommand;

        }

        public double ThumbnailsListWidth
        {
            get { return (double)GetValue(ThumbnailsListWidthProperty); }
            private set { SetValue(ThumbnailsListWidthPropertyKey, value); }
        }

        public ObservableCollection<PictureSelectorTileVm> Thumbnails
        {
            get { return (ObservableCollection<PictureSelectorTileVm>)GetValue(ThumbnailsProperty); }
            set { SetValue(ThumbnailsProperty, value); }
        }

        public string ThumbnailsListTitle
        {
            get { return (string)GetValue(ThumbnailsListTitleProperty); }
            set { SetValue(ThumbnailsListTitleProperty, value); }
        }

        public ICommand MoreThumbnailsCommand
        {
            get { return (ICommand)GetValue(MoreThumbnailsCommandProperty); }
            set { SetValue(MoreThumbnailsCommandProperty, value); }
        }

        public Visibility ThumbnailsListTitleVisibility
        {
            get { return (Visibility)GetValue(ThumbnailsListTitleVisibilityProperty); }
            set { SetValue(ThumbnailsListTitleVisibilityProperty, value); }
        }

        public PictureSelectorTileVm SelectedPicture
        {
            get { return (PictureSelectorTileVm)GetValue(SelectedPictureProperty); }
            set { SetValue(SelectedPictureProperty, value); }
        }

        private static void OnMoreThumbnailsCommandPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Objects other than a PictureSelector are ignored, and a null new value clears the
            // button's command.
            var uc = dependencyObject as PictureSelector;
            if (uc == null) return;
            uc.ShowMoreBtn.Command = dependencyPropertyChangedEventArgs.NewValue as ICommand;
        }

        private void OnThumbnailsListBoxSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ThumbnailsListWidth = ThumbnailsListBox.ActualWidth;
        }
    }

    /// <summary>
    /// Each tile holds one scene picture and resolves its two image sources only on first access,
    /// caching them until disposed.
    /// </summary>
    public sealed class PictureSelectorTileVm : IDisposable
    {
        /// <summary>
        /// Turns a localized resource address into a localized image source; the delegate is
        /// supplied by whoever creates the tile.
        /// </summary>
        public delegate ILocalized<ImageSource> GetImageSource(ILocalized<Uri> uri);

        private readonly GetImageSource getImageSource;

        private ILocalized<ImageSource> thumbnailImageSource;
        private ILocalized<ImageSource> imageSource;

        public PictureSelectorTileVm(ObservablePicture scenePicture, GetImageSource getImageSource)
        {
            this.getImageSource = getImageSource;
            ScenePicture = scenePicture;
        }

        public ObservablePicture ScenePicture { get; }

        /// <summary>
        /// Calls the delegate on first read and keeps the result. If the delegate returns null,
        /// each later read calls it again.
        /// </summary>
        public ILocalized<ImageSource> ThumbnailImageSource => thumbnailImageSource ??
                                                               (thumbnailImageSource = getImageSource(ScenePicture.ThumbnailResourceUri));

        public ILocalized<ImageSource> ImageSource => imageSource ?? (imageSource = getImageSource(ScenePicture.ResourceUri));

        /// <summary>
        /// Dropping both cached sources means a read after disposal calls the delegate again
        /// instead of returning the old images.
        /// </summary>
        public void Dispose()
        {
            thumbnailImageSource = null;
            imageSource = null;
        }
    }
}
