/*
 * Code-behind for a PhoenixTool view; the constructor just loads its XAML content.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientAudiogram;

public partial class ClientAudiogramView : PhoenixTool
{
    public ClientAudiogramView()
        => InitializeComponent();
}
