namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// A factory for creating Detection controllers.
    /// </summary>
    public interface IDetectionControllerFactory
    {
        /// <summary>
        /// Creates a new instance of Detection controller.
        /// </summary>
        ///  <param name="sessionId">The session Id.</param>
        /// <returns>The newly created controller.</returns>
        IDetectionController Create(string sessionId);
    }
}
