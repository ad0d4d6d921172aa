using Syrora.MpHal.HIConnectionManager;
// using Galmeria.Phoenix.BusinessLogic.StateMachines.UsingDetection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Contains extension methods to apply the HIConnectionCallbacksWrapper.
    /// </summary>
    internal static class HIConnectionCallbacksExtensions
    {
        /// <summary>
        /// Applies the <see cref="HIConnectionCallbacksWrapper"/> to the provided <see cref="IHIConnectionCallbacks"/>.
        /// </summary>
        /// <param name="hiConnectionCallbacks">The <see cref="IHIConnectionCallbacks"/> to pass it through.</param>
        /// <param name="sessionId">The session id to claim HI sessions against.</param>
        /// <returns>The <see cref="HIConnectionCallbacksWrapper"/> paired with the provided <see cref="IHIConnectionCallbacks"/>.</returns>
        internal static HIConnectionCallbacksWrapper ApplyHalWrapping(this IHIConnectionCallbacks hiConnectionCallbacks, string sessionId)
        {
            // Unlike the other wrappers, this one receives the session id at construction and not
            // when it subscribes.
            return new HIConnectionCallbacksWrapper(sessionId, hiConnectionCallbacks);
        }
    }
}
