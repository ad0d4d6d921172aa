/*
 * Code-behind that loads the view's XAML content, then attaches a default render notifier bound to
 * this view.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
	public partial class FirmwareUpgradeHostOldView : INotifiableView
	{
		/// <inheritdoc />
		public IRenderNotifier RenderNotifier { get; }

		public FirmwareUpgradeHostOldView()
		{
			InitializeComponent();
			RenderNotifier = new DefaultRenderNotifier(this);
		}
	}
}
