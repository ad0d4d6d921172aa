/*
 * Code-behind for a WPF view based on PhoenixViewBase, whose constructor loads its XAML-declared
 * content.
 */
using System.Windows;
using System.Windows.Controls;
// using Galmeria.Phoenix.Service.CommonUI;
using System.Windows.Threading;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Menu
{
	public partial class MenuView : PhoenixViewBase
	{
		public MenuView()
		{
			InitializeComponent();
		}
	}
}
