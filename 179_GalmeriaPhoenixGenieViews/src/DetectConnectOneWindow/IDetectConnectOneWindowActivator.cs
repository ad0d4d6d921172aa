using System.Threading.Tasks;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    /// <summary>
    /// Opens, configures and closes the one-window detect and connect dialog.
    /// </summary>
    public interface IDetectConnectOneWindowActivator
    {
        /// <summary>
        /// Configures and displays the window
        /// </summary>
        /// <param name="detectConnectInitParameters">The detect connect parameters</param>
        void Activate(DetectConnectInitParams detectConnectInitParameters);

        /// <summary>
        /// Configures the window
        /// </summary>
        /// <param name="detectConnectInitParameters">The detect connect parameters</param>
        Task ActivateAsync(DetectConnectInitParams detectConnectInitParameters);

        /// <summary>
        /// Cleanup the window
        /// </summary>
        /// <param name="dialogResult">The dialog's result</param>
        Task DeactivateAsync(bool dialogResult);
    }
}
