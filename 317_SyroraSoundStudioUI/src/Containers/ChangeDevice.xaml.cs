/*
 * Code-behind for a user control that exposes its data context as a ChangeDeviceVm and moves
 * keyboard focus to the device-choice button or the shutdown button whenever that button becomes
 * visible.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Containers
{
    [ExcludeFromCodeCoverage]
    public partial class ChangeDevice : UserControl, IChangeDeviceHost
    {
        public ChangeDevice()
        {
            InitializeComponent();
            ChooseDeviceButton.IsVisibleChanged += OnChooseDeviceButtonIsVisibleChanged;
            ShutdownApplicationButton.IsVisibleChanged += ShutdownApplicationButtonOnIsVisibleChanged;
        }

        public ChangeDeviceVm ChangeDeviceVm
        {
            // Gives null when the data context is not a ChangeDeviceVm, because the as-cast does
            // not throw.
            get { return DataContext as ChangeDeviceVm; }
            set { DataContext = value; }
        }

        private void OnChooseDeviceButtonIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ChooseDeviceButton.IsVisible) ChooseDeviceButton.Focus();
        }

        private void ShutdownApplicationButtonOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (ShutdownApplicationButton.IsVisible) ShutdownApplicationButton.Focus();
        }
    }
}
