/*
 * Code-behind that builds the XAML content first, then creates a default render notifier tied to
 * this view instance.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade
{
	public partial class FirmwareUpgradeHostView : INotifiableView
	{
		/// <inheritdoc />
		public IRenderNotifier RenderNotifier { get; }

		public FirmwareUpgradeHostView()
		{
			InitializeComponent();
			RenderNotifier = new DefaultRenderNotifier(this);
		}
	}
}
