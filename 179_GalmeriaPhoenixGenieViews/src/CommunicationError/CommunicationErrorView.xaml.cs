namespace Galmeria.Phoenix.GenieViews.CommunicationError
{
	using Galmeria.Phoenix.CommonUI;

	/// <summary>
	/// Interaction logic for CommunicationErrorView.xaml.
	/// </summary>
	public partial class CommunicationErrorView : PhoenixDialogBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommunicationErrorView"/> class.
		/// </summary>
		public CommunicationErrorView()
		{
			// Builds the visual tree from CommunicationErrorView.xaml; any member access to named
			// elements must come after this call.
			this.InitializeComponent();
		}
	}
}
