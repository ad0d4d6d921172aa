/*
 * Code-behind for a markup-defined view whose constructor only builds the declared controls.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

[assembly: AssemblyVersion("24.22.71.0")]
namespace Galmeria.Phoenix.GenieViews.BasicFitting;

public partial class BasicFittingOldView
{
    public BasicFittingOldView()
    {
        // Must run before any named element is touched, since it creates them.
        InitializeComponent();
    }
}
