/*
 * Splash content that exposes the WPF ProgressBar the progress is shown on.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface ISplashScreenContent
    {
        ProgressBar ProgressBar { get; }
    }
}
