/*
 * Dialog code-behind whose constructor only loads its paired XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitError;

public partial class AutoFitErrorOldView : PhoenixDialogBase
{
	public AutoFitErrorOldView()
	{
		InitializeComponent();
	}
}
