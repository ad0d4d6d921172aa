/*
 * Provides a WPF shell window that serves as an IView, exposing its DataContext as the view model
 * and keeping the interface name in step with the framework Name property. The static constructor
 * runs once before any instance exists; it registers shell-wide events, clears focus visuals for
 * controls, and routes Name changes back into the private name field.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Shell;

namespace Galmeria.Phoenix.GenieViews.Shell
{
    /// <summary>
    /// ShellView.
    /// </summary>
    public partial class ShellView : PhoenixWindow, IView
    {
        #region Static constructor

        /// <summary>
        /// Initializes the meta properties of this view.
        /// </summary>
        static ShellView()
        {
            ShellGlobalEvents.Register();

            // Sets the default focus visual style for every Control to null and marks it
            // inheritable.
            FocusVisualStyleProperty.OverrideMetadata(typeof(Control), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            NameProperty.OverrideMetadata(typeof(ShellView), new FrameworkPropertyMetadata(OnNamePropertyChanged));
        }

        #endregion

        #region Constructor

        public ShellView()
        {
            InitializeComponent();
        }

        #endregion

        #region IView Members

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Overrides framework control")]
        public IViewModel ViewModel
        {
            // A null DataContext returns null; a non-null value that is not an IViewModel makes
            // this cast throw.
            get { return (IViewModel)DataContext; }
            set { DataContext = value; }
        }

        private string name;
        string IView.Name
        {
            get { return name; }
            set
            {
                name = value;
                // Writing Name also fires OnNamePropertyChanged, which stores the same value in
                // the field again.
                Name = value;
            }
        }

        /// <summary>
        /// Indicates whether this view want to hide its logical children.
        /// </summary>
        public bool LogicalChildrenHidden { get; set; }

        #endregion

        #region Event handlers

        /// <summary>
        /// Keeps the IView name current when Name is set directly or from XAML rather than through
        /// IView.Name.
        /// </summary>
        private static void OnNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ShellView)d).name = (string)e.NewValue;
        }
        #endregion
    }
}
