/*
 * Code-behind whose constructor builds the view's controls from its XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.VisitRoom;

public partial class VisitRoomView : PhoenixViewBase
{
    public VisitRoomView()
    {
        InitializeComponent();
    }
}
