/*
 * Code-behind for a tab panel view whose constructor only loads its XAML-defined layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AudiogramPreferences
{
	public partial class AudiogramPreferencesView : TabPanelViewBase
	{
		public AudiogramPreferencesView()
		{
			InitializeComponent();
		}
	}
}
