/*
 * Splash screen that is shown and closed, marks a reference point, switches to indeterminate
 * progress, and signals closing through Closed.
 */
using System;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface ISplashScreen
    {
        void Show();
        void Close();
        void SetReferencePoint();

        void SetProgressBarIndeterminate();

        void SaveProgressDataOnClose(bool shouldSave);

        event EventHandler Closed;
    }
}
