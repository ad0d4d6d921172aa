/*
 * Code-behind for a WPF view; its constructor only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.GenieViews.ClientList;

public partial class ClientListView
{
    public ClientListView()
    {
        InitializeComponent();
    }
}
