/*
 * Code-behind of a XAML view that declares three bindable properties for pages to bind.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit;
using Bindables.Maui;

public partial class HcpView
{
    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty IsVideoOffProperty;

    [BindableProperty(typeof(string))]
    public static readonly BindableProperty StreamIdProperty;

    /// <summary>
    /// OneWayToSource makes the view set this flag and push it out to the bound source.
    /// </summary>
    [BindableProperty(typeof(bool), BindingMode = BindingMode.OneWayToSource)]
    public static readonly BindableProperty IsHcpVideoViewRunningProperty;

    public HcpView()
    {
        InitializeComponent();
    }
}
