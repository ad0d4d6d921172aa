using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Syrora.SoundStudio.UI.Controls;

namespace Syrora.SoundStudio.UI.Infrastructure.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogHost.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class DialogHost : UserControl
    {
        /// <summary>
        /// Backing store for ViewModelContract property
        /// </summary>
        public static readonly DependencyProperty ViewModelContractProperty = DependencyProperty.Register("ViewModelContract", typeof(ViewModelPresenterContract), typeof(DialogHost), new PropertyMetadata(null));

        /// <summary>
        /// Remembers that help was on when a dialog appeared, so it is switched back on when the
        /// dialog hides.
        /// </summary>
        private bool enableHelpVisibleWhenHidden;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogHost" /> class.
        /// </summary>
        public DialogHost()
        {
            this.InitializeComponent();
            this.IsVisibleChanged += this.OnIsVisibleChanged;
        }

        /// <summary>
        /// Called when visibility is changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var window = Window.GetWindow(this);
            // A host that is not inside a window has no help state to change, so the remembered
            // flag is cleared.
            if (window == null)
            {
                this.enableHelpVisibleWhenHidden = false;
                return;
            }

            if (this.Visibility != Visibility.Visible)
            {
                if (this.enableHelpVisibleWhenHidden)
                {
                    this.enableHelpVisibleWhenHidden = false;
                    window.SetValue(HelpDisplayAdornerContainer.HelpVisibleProperty, true);
                    window.RaiseEvent(new RoutedEventArgs(HelpDisplayAdornerContainer.ToggleHelpEvent));
                }

                return;
            }

            // Help overlays are hidden while a dialog is shown, so they do not cover the modal
            // content.
            if ((bool)window.GetValue(HelpDisplayAdornerContainer.HelpVisibleProperty))
            {
                window.SetValue(HelpDisplayAdornerContainer.HelpVisibleProperty, false);
                window.RaiseEvent(new RoutedEventArgs(HelpDisplayAdornerContainer.ToggleHelpEvent));
                this.enableHelpVisibleWhenHidden = true;
            }
        }

        /// <summary>
        /// Gets or sets view model contract
        /// </summary>
        public ViewModelPresenterContract ViewModelContract
        {
            get => (ViewModelPresenterContract)GetValue(ViewModelContractProperty);
            set => SetValue(ViewModelContractProperty, value);
        }

        /// <summary>
        /// Gets a view model component
        /// </summary>
        public DialogViewModel ViewModel => (DialogViewModel)ViewModelContract?.ViewModel;
    }
}
