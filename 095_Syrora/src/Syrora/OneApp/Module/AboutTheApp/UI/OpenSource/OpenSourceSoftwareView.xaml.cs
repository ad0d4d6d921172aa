/*
 * Code-behind for the open-source software page, which hands its view model to the base page and
 * builds the layout declared in XAML.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.AboutTheApp.Core.OpenSource;

namespace Syrora.OneApp.Module.AboutTheApp.UI.OpenSource;

public partial class OpenSourceSoftwareView : OneAppContentPage
{
    public OpenSourceSoftwareView(OpenSourceSoftwareViewModel openSourceSoftwareViewModel) : base(
        openSourceSoftwareViewModel)
    {
        // Builds the controls declared in the matching XAML; without this call the page would stay
        // empty.
        InitializeComponent();
    }
}
