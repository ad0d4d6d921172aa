/*
 * Code-behind for a WPF report view that extends PhoenixReportView and loads its XAML content when
 * constructed.
 */
using Galmeria.Phoenix.CommonUI;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.AudioClipReport;

/// <summary>
/// Interaction logic for AudioClipReportView.xaml
/// </summary>
public partial class AudioClipReportView : PhoenixReportView
{
	public AudioClipReportView() : base()
	{
		// Loads the XAML markup; without it, the view shows no content.
		this.InitializeComponent();
	}
}
