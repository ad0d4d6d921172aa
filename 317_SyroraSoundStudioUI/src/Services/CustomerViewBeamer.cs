/*
 * Mirrors a CustomerViewVm onto every screen except the one showing the main window, one
 * borderless window per screen. CanBeam is true only while more than one screen exists and raises
 * CanBeamChanged when it flips. When display settings change, CanBeam is recomputed and any active
 * beam is torn down, then restarted on the new screen layout with the same view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor.CustomerView;
using Syrora.SoundStudio.Model;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Microsoft.Win32;
using Screen = System.Windows.Forms.Screen;
using Application = System.Windows.Application;

namespace Syrora.SoundStudio.UI.Services
{
    [Component(Lifecycle.Singleton, Ownership.External)]
    class CustomerViewBeamer : ICustomerViewBeemer
    {
        private readonly List<CustomerViewWindow> customerViewWindows;
        private bool canBeam;

        public CustomerViewBeamer()
        {
            customerViewWindows = new List<CustomerViewWindow>();
            // For example, one connected monitor gives Length 1, so CanBeam starts false.
            CanBeam = Screen.AllScreens.Length > 1;
            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
        }

        public event EventHandler CanBeamChanged;

        public bool IsBeaming
        {
            get { return customerViewWindows.Count > 0; }
        }

        public bool CanBeam
        {
            get { return canBeam; }
            private set
            {
                if (canBeam != value)
                {
                    canBeam = value;
                    CanBeamChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void StartBeaming(CustomerViewVm customerViewVm)
        {
            // With a single screen this returns without touching any windows that are already
            // open.
            if (CanBeam == false)
            {
                return;
            }

            // Existing windows are closed first, so repeated calls replace the beam rather than
            // stacking windows.
            StopBeaming();

            // Off ends here with no windows; every other beam type puts a window on the
            // screens.
            if (customerViewVm.BeamType == BeamType.Off)
            {
                return;
            }

            var screenWithSoundStudio = GetScreenWithSoundStudio(Application.Current.MainWindow);

            // Every screen except the main window's screen gets a window, so with three monitors
            // two windows are opened.
            var screensToBeam = Screen.AllScreens.Where(x => x.Equals(screenWithSoundStudio) == false);

            foreach (var screen in screensToBeam)
            {
                StartBeamingToScreen(screen, customerViewVm);
            }
        }

        public void StopBeaming()
        {
            customerViewWindows.ForEach(x => x.Close());
            customerViewWindows.Clear();
        }

        private void StartBeamingToScreen(Screen screenToBeamTo, CustomerViewVm customerViewVm)
        {
            CustomerViewWindow window = new CustomerViewWindow()
            {
                Owner = Application.Current.MainWindow,
                DataContext = customerViewVm,
            };

            // The window is shown before it is moved. It sits at the working area's top-left
            // corner but takes the full screen bounds as its size.
            window.Show();
            customerViewWindows.Add(window);

            var location = screenToBeamTo.WorkingArea.Location;

            window.Left = location.X;
            window.Top = location.Y;
            window.Width = screenToBeamTo.Bounds.Width; 
            window.Height = screenToBeamTo.Bounds.Height;
            window.WindowState = WindowState.Normal;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStyle = WindowStyle.None;

        }

        private Screen GetScreenWithSoundStudio(Window window)
        {
            // The main window's centre in WPF units: Left 100 and Width 800 give X 500.
            var point = new Point
            {
                X = (int)(window.Left + window.Width / 2),

                Y = (int)(window.Top + window.Height / 2)
            };
            var source = PresentationSource.FromVisual(Application.Current.MainWindow);
            // Screen.FromPoint works in device pixels, so the point is scaled. At 150% display
            // scaling, X 500 becomes 750. Without a presentation source the unscaled point is
            // used.
            point = source?.CompositionTarget?.TransformToDevice.Transform(point) ?? point;

            return Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
        }

        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            CanBeam = Screen.AllScreens.Length > 1;

            if (IsBeaming == false)
            {
                return;
            }

            // Index 0 is safe because IsBeaming just confirmed windows exist, and all windows of
            // one beam share the view model StartBeaming was given.
            var customerViewVm = customerViewWindows[0].DataContext as CustomerViewVm;
            
            StopBeaming();
            // If only one screen remains, the beam stays stopped.
            if (CanBeam == true)
            {
                StartBeaming(customerViewVm);
            }
        }
    }
}
