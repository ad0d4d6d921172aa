/*
 * A button control that hands its XAML-built grid to the base class as its displayed content.
 */
using CommunityToolkit.Maui.Converters;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class SocialMediaButton : ButtonBase
{
	public SocialMediaButton()
	{
		InitializeComponent();
		// This assignment must follow InitializeComponent, because that call is what creates
		// ContentGrid.
		ButtonContent = ContentGrid;
	}

	protected override View ButtonContent { get; }
}
