using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.NewAudiogram;

/// <summary>
/// Interaction logic for NewAudiogramView
/// </summary>
public partial class NewAudiogramView : PhoenixDialogBase
{
	public NewAudiogramView()
	{
		// Loads the markup layout; this dialog's markup gives it no x:Name.
		InitializeComponent();
	}
}
