/*
 * Code-behind for a PhoenixTool view whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientAudiogram
{
  public partial class ClientAudiogramOldView : PhoenixTool
  {
    public ClientAudiogramOldView()
      => InitializeComponent();
  }
}
