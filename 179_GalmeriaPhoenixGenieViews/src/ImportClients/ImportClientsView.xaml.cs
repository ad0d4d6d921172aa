/*
 * Code-behind for a WPF dialog built on PhoenixDialogBase, whose constructor loads its
 * XAML-declared content.
 */
namespace Galmeria.Phoenix.GenieViews.ImportClients
{
	using System.Windows;
	using System.Windows.Controls;
	using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Behavior;
	using Galmeria.Phoenix.CommonUI.Extensions;
// using Galmeria.Phoenix.GenieViews.Behavior;

	public partial class ImportClientsView : PhoenixDialogBase
	{
		public ImportClientsView()
		{
			// Without this call the dialog opens with none of its declared controls.
			this.InitializeComponent();
		}
	}
}
