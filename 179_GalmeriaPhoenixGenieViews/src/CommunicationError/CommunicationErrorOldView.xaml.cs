namespace Galmeria.Phoenix.GenieViews.CommunicationError
{
	using System.Windows;

	using Galmeria.Phoenix.CommonUI;

	/// <summary>
	/// Interaction logic for CommunicationErrorOldView.xaml.
	/// </summary>
	public partial class CommunicationErrorOldView : PhoenixDialogBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommunicationErrorOldView"/> class.
		/// </summary>
		public CommunicationErrorOldView()
		{
			// Loads the layout from CommunicationErrorOldView.xaml; named elements stay null until
			// this call returns, so set none of them before it.
			this.InitializeComponent();
		}
	}
}
