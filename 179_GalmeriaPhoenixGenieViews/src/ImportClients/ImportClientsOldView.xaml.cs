/*
 * Code-behind for a WPF dialog built on PhoenixDialogBase, whose content is declared in the paired
 * XAML and loaded when it is constructed.
 */
namespace Galmeria.Phoenix.GenieViews.ImportClients
{
	using System.Windows;
	using System.Windows.Controls;
	using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Behavior;
	using Galmeria.Phoenix.CommonUI.Extensions;
// using Galmeria.Phoenix.GenieViews.Behavior;
// using Galmeria.Phoenix.GenieViews.ImportClients.ViewModel;

	public partial class ImportClientsOldView : PhoenixDialogBase
	{
		public ImportClientsOldView()
		{
			// The generated InitializeComponent call builds the XAML-declared controls into this
			// instance.
			this.InitializeComponent();
		}
	}
}
