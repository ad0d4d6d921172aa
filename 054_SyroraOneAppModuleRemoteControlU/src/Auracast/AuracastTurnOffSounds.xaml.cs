/*
 * A content page that receives its view model through the constructor and shows the layout
 * declared in its XAML markup.
 */
using System.CodeDom.Compiler;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast;

public sealed partial class AuracastTurnOffSounds : Lib.UI.VisualLayer.Page.OneAppContentPage
{
    /// <summary>
    /// The base constructor gets the view model before InitializeComponent loads the XAML controls.
    /// </summary>
    public AuracastTurnOffSounds(AuracastTurnOffSoundsViewModel viewModel) : base(viewModel) { InitializeComponent(); }
}
