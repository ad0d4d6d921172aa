/*
 * Declares a view whose recover command can be set through binding; its layout comes from the
 * paired XAML.
 */
using System.Windows.Input;
using Bindables.Maui;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.RemoteControl.UI.Recovery;

public partial class FittingRecoveryView
{
    #region Fields

    /// <summary>
    /// The field is not assigned here; the Bindables.Maui attribute supplies its registration as an
    /// ICommand property.
    /// </summary>
    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty RecoverCommandProperty;

    #endregion

    #region Constructors

    public FittingRecoveryView()
    {
        InitializeComponent();
    }

    #endregion
}
