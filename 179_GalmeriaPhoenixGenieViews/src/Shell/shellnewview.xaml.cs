/*
 * Code-behind for a shell window that exposes its DataContext as an IViewModel and copies the WPF
 * Name property into a private field that IView.Name reads. The static constructor runs once,
 * before any instance calls InitializeComponent, to register shell events and override metadata.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Shell;

namespace Galmeria.Phoenix.GenieViews.Shell
{
    public partial class ShellNewView : PhoenixWindow, IView
    {
        static ShellNewView()
        {
            // must be done before callind "InitializeComponent()"
            ShellGlobalEvents.Register();

            // Makes null the inherited default focus visual style for every Control type across
            // the whole process, so controls without their own setting draw no focus rectangle.
            FocusVisualStyleProperty.OverrideMetadata(typeof(Control), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            // This callback lets Name changes made from XAML or code reach the private name field.
            NameProperty.OverrideMetadata(typeof(ShellNewView), new FrameworkPropertyMetadata(OnNamePropertyChanged));
        }

        private static void OnNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShellNewView view = (ShellNewView)d;
            view.name = (string)e.NewValue;
        }

        public ShellNewView()
        {
            InitializeComponent();
        }

        public IViewModel ViewModel
        {
            get { return (IViewModel)DataContext; }
            set { DataContext = value; }
        }

        private string name;
        string IView.Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                this.Name = value;
            }
        }

        public bool LogicalChildrenHidden { get; set; }
    }
}
