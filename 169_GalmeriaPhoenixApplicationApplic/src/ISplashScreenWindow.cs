/*
 * Splash window that is also a progress controller: it holds replaceable content, shows, fades
 * away, turns indeterminate and raises Closed.
 */
using System;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface ISplashScreenWindow : ISplashScreenProgressController
    {
        ISplashScreenContent Content { get; set; }

        void FadeAway();
        void Show();
        void SetProgressBarIndeterminate();

        event EventHandler Closed;

    }
}
