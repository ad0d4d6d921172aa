/*
 * Base class for splash content controls. It binds to itself so that markup can bind
 * ApplicationVersion, and InitializeContent here only stores the version string.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.Application.SplashScreenBase
{
    public abstract class SplashScreenContentBase : UserControl
    {
        public string ApplicationVersion { get; set; }

        protected SplashScreenContentBase()
        {
            this.DataContext = this;
        }

        protected virtual void InitializeContent(SplashScreenStringsFactory strings, string phoenixVersion)
        {
            ApplicationVersion = phoenixVersion;
        }
    }
}
