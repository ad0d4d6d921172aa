/*
 * Shows the splash window and keeps a record of how long startup takes, so that the next launch
 * can pace its progress bar. Show loads the previous run's timestamps from the settings storage,
 * resets the current list and the start clock, then shows the window and passes it the old
 * timestamps. Each SetReferencePoint call records the elapsed milliseconds and tells the window to
 * advance. Close keeps the splash visible for at least 2.5 seconds, fades it out, and can save
 * this run's timestamps. Show must come first, because it sets the start clock that every
 * elapsed-time reading uses.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.SplashScreenBase
{
    [Export(typeof(ISplashScreen), IsSingleton = true)]
    public sealed class SplashScreen : ISplashScreen
    {
        private DateTime startTime;

        public event EventHandler Closed;

        private readonly ISplashScreenSettingsStorage settings;
        
        private ISplashScreenWindow splashScreenWindow;

        /// <summary>
        /// Elapsed milliseconds recorded by SetReferencePoint during this run; these are what Close
        /// saves.
        /// </summary>
        private List<double> currentTimeStamps = new List<double>();

        /// <summary>
        /// Timestamps from the last saved run, handed to the window so it can predict how far the
        /// progress bar should move.
        /// </summary>
        private List<double> previousTimeStamps = new List<double>();

        private bool saveProgressData = true;

        [ImportingConstructor]
        public SplashScreen(ISplashScreenSettingsStorage settings, ISplashScreenWindow splashScreenWindow)
        {
            this.settings = settings;
            this.splashScreenWindow = splashScreenWindow;
        }

        public void Show()
        {
            PrepareProgressData();
            ShowSplashScreenWindow();
        }

        public void Close()
        {
            if (splashScreenWindow != null)
            {
                const double duration = 2500;
                // Blocks the calling thread in 50 ms steps until 2500 ms have passed since Show;
                // for example, a call at 900 ms waits about 1600 ms more.
                while (ElapsedMilliseconds() < duration)
                {
                    System.Threading.Thread.Sleep(50);
                }

                splashScreenWindow.FadeAway();
                // Clearing the field makes any later Close call do nothing, so the fade and the
                // save happen only once.
                splashScreenWindow = null;
                if (saveProgressData)
                {
                    SaveProgressData();
                }
            }
        }
        public void SetReferencePoint()
        {
            currentTimeStamps.Add(ElapsedMilliseconds());
            ((ISplashScreenProgressController)splashScreenWindow).UpdateProgress();
        }
        
        public void SetProgressBarIndeterminate()
        {
            splashScreenWindow.SetProgressBarIndeterminate();
        }

        public void SaveProgressDataOnClose(bool shouldSave)
        {
            this.saveProgressData = shouldSave;
        }

        /// <summary>
        /// Floors to whole milliseconds, so an elapsed time of 1234.7 ms is recorded as 1234.
        /// </summary>
        private double ElapsedMilliseconds() => Math.Floor((DateTime.Now - startTime).TotalMilliseconds);

        private void PrepareProgressData()
        {
            try
            {
                previousTimeStamps = settings.Load().TimeStamps;
            }
            catch (SystemException)
            {
                // If loading fails with any SystemException, the run continues with no history,
                // and the window then shows an indeterminate bar.
                previousTimeStamps = new List<double>();
            }

            currentTimeStamps = new List<double>();
            startTime = DateTime.Now;
        }

        private void SaveProgressData()
        {
            var savedData = new SplashScreenSettings(currentTimeStamps);
            settings.Save(savedData);
        }

        private void ShowSplashScreenWindow()
        {
            splashScreenWindow.Closed += SplashScreenWindowClosed;
            splashScreenWindow.Show();
            ((ISplashScreenProgressController)splashScreenWindow).StartProgressing(previousTimeStamps);
        }

        private void SplashScreenWindowClosed(object sender, EventArgs args)
        {
            var window = sender as System.Windows.Window;
            // Subscribers are told before the window's dispatcher is shut down.
            Closed?.Invoke(this, EventArgs.Empty);
            window.Dispatcher.InvokeShutdown();
        }
    }
}
