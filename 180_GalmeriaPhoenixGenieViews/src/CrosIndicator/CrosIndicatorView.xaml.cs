using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.CrosIndicator
{
	/// <summary>
	/// Interaction logic for CrosIndicatorView.xaml
	/// </summary>
	public partial class CrosIndicatorView : PhoenixViewBase
	{
		/// <summary>
		/// Views load their layout from markup; this constructor holds no logic.
		/// </summary>
		public CrosIndicatorView()
		{
			// Builds the markup-defined tree; named elements are null before this.
			InitializeComponent();
		}
	}
}
