/*
 * Code-behind for a page whose layout is defined in XAML and which receives its view model through
 * the constructor.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Microsoft.Maui;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views
{
    public partial class PutSilentModePage : global::Syrora.OneApp.Lib.UI.VisualLayer.Page.OneAppContentPage
    {
        /// <summary>
        /// The view model is passed on to the base constructor instead of being kept in a field
        /// here.
        /// </summary>
        public PutSilentModePage(PutSilentModeViewModel viewModel) : base(viewModel)
        {
            // Loads the page's XAML; without this call the page's declared controls are never
            // created.
            InitializeComponent();
        }
    }

}
