/*
 * Chat page that jumps the message list to its last message without animation on first appearance
 * only. While shown, it sets the Android window to resize for the soft keyboard, and switches back
 * to pan before navigating away.
 */
using System.Linq;
using Syrora.OneApp.Lib.UI.Behaviors;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Application = Microsoft.Maui.Controls.Application;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit;

public partial class VisitChatPage : OneAppContentPage, INavigationAware
{
	/// <summary>
	/// Set after the first scroll, so returning to this page keeps the user's scroll position.
	/// </summary>
	private bool _isScrolledOnce;

	private VisitChatViewModel? ViewModel => base.ViewModel as VisitChatViewModel;
	
	public VisitChatPage(VisitChatViewModel viewModel) : base(viewModel)
	{
		InitializeComponent();
	}

	protected override void OnAppearing()
	{
		if (!_isScrolledOnce)
		{
			ChatMessagesCollection.ScrollTo(ViewModel!.Messages.LastOrDefault(), position: ScrollToPosition.MakeVisible, animate: false);
			_isScrolledOnce = true;
		}
		
		base.OnAppearing();
		// Reapplied on every appearance because BeforeNavigatedFrom switches it to Pan.
		Application.Current?.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
	}

	public void BeforeNavigatedFrom()
	{
		// Limits the Resize mode to this page.
		Application.Current?.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
	}
}
