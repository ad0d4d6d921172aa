using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// The shell window changed its size (the shell's SizeChanged, as its view model publishes it).
/// </summary>
public class ShellSizeChangedEvent : PhoenixEvent<ShellSizeChangedEvent>
{
	public Size NewSize { get; set; }

	public Size PreviousSize { get; set; }

	public bool WidthChanged { get; set; }

	public bool HeightChanged { get; set; }
}
