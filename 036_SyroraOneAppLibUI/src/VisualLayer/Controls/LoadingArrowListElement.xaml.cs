/*
 * A list element control with a bindable boolean loading flag; its layout comes from the paired
 * XAML.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

using Bindables.Maui;

public sealed partial class LoadingArrowListElement : ListElement
{
    /// <summary>
    /// The Bindables.Maui attribute has its generator create this bindable property's registration.
    /// </summary>
    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty IsLoadingProperty;
    
    public LoadingArrowListElement()
    {
        InitializeComponent();
    }
}
