/*
 * Hosts the main container view model and wires the window into shared services: the dialog
 * service gets this window's DialogHost, and the audio device monitor gets its ChangeDevice
 * element. Closing happens in two passes. The first close request is cancelled and handed to the
 * main container, which may later call ForceClose to let a second pass through. When screenshot
 * generation is enabled, hidden hotkeys switch through every installed UI culture and save a PNG
 * of the window, with open popups drawn over it, to a temp folder.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Containers;
using Syrora.SoundStudio.UI.Controls;
using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
using Syrora.SoundStudio.UI.Logic;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;
using ModifierKeys = System.Windows.Input.ModifierKeys;
using Point = System.Windows.Point;

namespace Syrora.SoundStudio.UI.Infrastructure.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [Component(lifeCycle: Lifecycle.Singleton, ownership: Ownership.External)]
    [ExcludeFromCodeCoverage]
    public partial class MainWindow : IViewFor<MainWindowVm>
    {
        /// <summary>
        /// Stays false until ForceClose runs, and nothing resets it afterwards, so every close
        /// attempt before that is cancelled and routed through the container.
        /// </summary>
        private bool skipOnClosingValidation;

        private readonly ICultureInfoProvider cultureInfoProvider;

        private readonly ICurrentCultureManager currentCultureManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow" /> class.
        /// </summary>
        /// <param name="viewModel">The data context <see cref="MainWindowVm" /></param>
        /// <param name="dialogService">Dialog service</param>
        /// <param name="audioDeviceMonitor">Audio device monitor to support hidden manual change device of audio device</param>
        /// <param name="cultureInfoProvider">The culture info provider.</param>
        /// <param name="currentCultureManager">The culture manager to change application culture.</param>
        public MainWindow(MainWindowVm viewModel, IDialogService dialogService, IAudioDeviceMonitor audioDeviceMonitor, ICultureInfoProvider cultureInfoProvider, ICurrentCultureManager currentCultureManager)
        {
            this.cultureInfoProvider = cultureInfoProvider;
            this.currentCultureManager = currentCultureManager;
            // The DataContext is set before InitializeComponent, so bindings created while loading
            // the XAML already find the view model.
            this.DataContext = viewModel;

            this.InitializeComponent();

            ((DialogService)dialogService).SetDialogHost(this.DialogHost);
            // The monitor is given this window's ChangeDevice element, which
            // OnChangeDeviceOverlayIsVisibleChanged reacts to.
            audioDeviceMonitor.ChangeDeviceHost = this.ChangeDevice;

            this.WhenActivated(d =>
            {
            });
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        public virtual MainWindowVm ViewModel
        {
            get => (MainWindowVm)this.DataContext;
            set => this.DataContext = value;
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // A value that is not a MainWindowVm sets the DataContext to null, because of the as
            // cast.
            set => ViewModel = value as MainWindowVm;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // This runs from OnSourceInitialized, the point at which the native window for this
            // Window exists.
            WindowIconHelper.RemoveIcon(this);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // The hotkeys below only work when the view model enables screenshot generation;
            // otherwise keys pass through untouched.
            if (ViewModel.EnableScreenshotsGeneration)
            {
                // HasFlag on the combined value requires all three modifiers, so Ctrl+Alt+Shift+3
                // gives set 13. This check must stay first, because that combination would also
                // pass the Ctrl+Alt test below and give set 3.
                if (System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift))
                {
                    // ctrl-alt-shift-0..9 hotkeys to generate localized screenshots.
                    if (e.Key >= Key.D0 && e.Key <= Key.D9)
                    {
                        GenerateLocalizedScreenshots(10 + (int)e.Key - (int)Key.D0);
                    }

                    // Any key held with these modifiers ends handling here, digit or not.
                    return;
                }

                if (System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Alt | ModifierKeys.Control))
                {
                    // ctrl-alt-0..9 hotkeys to generate localized screenshots.
                    if (e.Key >= Key.D0 && e.Key <= Key.D9)
                    {
                        GenerateLocalizedScreenshots((int)e.Key - (int)Key.D0);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Cultures, paths and the current culture are read on the UI thread. The per-language loop
        /// then runs on a pool thread and marshals every UI access back through Dispatcher.Invoke.
        /// </summary>
        private void GenerateLocalizedScreenshots(int screenshotSetId)
        {
            var languages = this.cultureInfoProvider.GetInstalledUICultures();
            var tempAppDir = Path.GetTempPath();
            var tempAppDirWithPrefix = Path.Combine(tempAppDir, "SOST");
            var originalCulture = currentCultureManager.UiCulture;
            //// Render and save screenshot for each language on background thread.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                foreach (var language in languages)
                {
                    //// Apply new culture.

                    Dispatcher.Invoke(() =>
                    {
                        currentCultureManager.UiCulture = language;
                    });
                    // This gives the UI time to apply the new culture before the capture in the
                    // next Invoke.
                    Thread.Sleep(100);

                    Dispatcher.Invoke(() =>
                    {
                        var root = this.Content as FrameworkElement;
                        var source = PresentationSource.FromVisual(root);

                        var downsizeX = 1.0;
                        var downsizeY = 1.0;

                        if (source != null)
                        {
                            // The DPI scale is turned into an effective DPI, so 150% scaling gives
                            // 144 here.
                            downsizeX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                            downsizeY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
                        }

                        // The bitmap is rendered at 96 DPI, so its size is in device-independent
                        // units, not screen pixels.
                        var bmp = new RenderTargetBitmap((int)root.ActualWidth, (int)root.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                        bmp.Render(root);

                        // A writable copy is made so popup images can be written over the rendered
                        // window.
                        var bmp_OverlayPopups = new WriteableBitmap(bmp);
                        //// Draw popups over the bitmap.

                        var activePopups = PresentationSource.CurrentSources
                            .OfType<HwndSource>()
                            .Select(h => h.RootVisual).OfType<FrameworkElement>()
                            .Select(f => f.Parent)
                            .OfType<Popup>()
                            .Where(p => p.IsOpen)
                            .Select(p => p.Child)
                            .OfType<FrameworkElement>()
                            .Where(p => p != null);

                        // Popups live in their own HwndSource, whose root visual's parent is the
                        // Popup. The query above keeps only open ones and takes their child.
                        // PointToScreen gives screen pixels, so the offset is scaled by 96/144 at
                        // 150%, turning 300 pixels into 200 units to match the 96 DPI bitmap.
                        foreach (var popupElement in activePopups)
                        {
                            var offset = popupElement.PointToScreen(new Point(0, 0)) - root.PointToScreen(new Point(0, 0));
                            offset.X *= 96.0 / downsizeX;
                            offset.Y *= 96.0 / downsizeY;

                            var popupBmp = new RenderTargetBitmap((int)popupElement.ActualWidth, (int)popupElement.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                            popupBmp.Render(popupElement);

                            // Stride is the width times bytes per pixel, rounded up. Pbgra32 uses
                            // 4 bytes, so a 100-pixel-wide popup gives 400.
                            var popupBmpWidth = popupBmp.PixelWidth * ((popupBmp.Format.BitsPerPixel + 7) / 8);
                            var pixels = new byte[popupBmp.PixelHeight * popupBmpWidth];
                            popupBmp.CopyPixels(pixels, popupBmpWidth, 0);

                            bmp_OverlayPopups.Lock();
                            var destX = (int)offset.X;
                            var destY = (int)offset.Y;
                            // A popup starting left of or above the window is clipped. With destX
                            // = -20, copying starts at source column 20 and writes at column 0,
                            // and the width is capped by both bitmaps.
                            var srcX = Math.Max(0, -destX);
                            var srcY = Math.Max(0, -destY);
                            var clipWidth = Math.Min(popupBmp.PixelWidth - srcX, bmp_OverlayPopups.PixelWidth - Math.Max(0, destX));
                            var clipHeight = Math.Min(popupBmp.PixelHeight - srcY, bmp_OverlayPopups.PixelHeight - Math.Max(0, destY));
                            // A popup lying entirely outside the window gives a non-positive clip
                            // size and is skipped. Unlock still runs because it follows this
                            // check.
                            if (clipWidth > 0 && clipHeight > 0)
                            {
                                var sourceRect = new Int32Rect(srcX, srcY, clipWidth, clipHeight);
                                bmp_OverlayPopups.WritePixels(sourceRect, pixels, popupBmpWidth, Math.Max(0, destX), Math.Max(0, destY));
                            }
                            bmp_OverlayPopups.Unlock();
                        }

                        var frame = BitmapFrame.Create(bmp_OverlayPopups);
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(frame);

                        // Each culture gets its own folder, with hyphens turned into underscores,
                        // so en-US set 3 becomes SOST\en_US\Slide_3.png under the temp path. An
                        // existing file is overwritten by File.Create.
                        var destFile = Path.Combine(tempAppDirWithPrefix, $"{language.IetfLanguageTag.Replace('-', '_')}\\Slide_{screenshotSetId}.png");
                        EnsureFileFolderExists(destFile);
                        using (var stream = File.Create(destFile))
                        {
                            encoder.Save(stream);
                        }
                    });
                }

                // The culture captured before the loop is restored once every language has been
                // saved.
                Dispatcher.Invoke(() =>
                {
                    currentCultureManager.UiCulture = originalCulture;
                });
            });
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, such as SOST itself
        /// on first use.
        /// </summary>
        private void EnsureFileFolderExists(string fileName)
        {
            var folder = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// A cancellation already set by the base class or handlers is respected. Otherwise, on the
        /// first pass the window stays open and ForceClose is passed to the container. The window
        /// only closes if ForceClose later runs, which makes the next call let it through.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (e.Cancel)
            {
                return;
            }

            if (!this.skipOnClosingValidation)
            {
                ((MainContainerVm)this.ViewModel.MainContainer.ViewModel).OnClosing(this.ForceClose);
                e.Cancel = true;
                return;
            }

            e.Cancel = false;
        }

        private void ForceClose()
        {
            this.skipOnClosingValidation = true;

            // Close is queued at Background priority instead of being called directly, so it runs
            // after current dispatcher work such as the cancelled OnClosing has finished.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)Close);
        }

        private void PreviewDisplayHelp(object sender, ExecutedRoutedEventArgs e)
        {
            // This flips the window's help flag and raises ToggleHelpEvent, the same pair
            // DialogHost uses to hide help while a dialog shows and restore it afterwards.
            var value = (bool)this.GetValue(HelpDisplayAdornerContainer.HelpVisibleProperty);
            this.SetValue(HelpDisplayAdornerContainer.HelpVisibleProperty, !value);
            this.RaiseEvent(new RoutedEventArgs(HelpDisplayAdornerContainer.ToggleHelpEvent));
        }

        private void OnChangeDeviceOverlayIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Focus is moved to the next element after DialogHost whenever the change-device
            // overlay appears or disappears.
            this.DialogHost.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
