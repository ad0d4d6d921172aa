/*
 * Adapts the incompatible-programs state stored on a session to the restore-settings service's
 * handler. Each operation reads the incompatible-programs data held by SessionData and converts it
 * to the service's type, tagged with the session id. It then passes that to the injected handler,
 * and the two setters merge the handler's result back into the session. The class is exported as a
 * singleton and keeps no per-session state itself, since all state lives in SessionData. Clear
 * only drops the stored data and never calls the service.
 */
using System;
using Syrora.AudiologyService.RestoreSettingsService;
using Galmeria.Phoenix.Composition;
using IncompatibleProgramsData = Galmeria.Phoenix.BusinessLogic.SelectionEngine.IncompatibleProgramsData;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    /// <summary>
    /// Service that responsible for checking incompatible settings upon restoring. It delegates all decisions to the
    /// <see cref="IIncompatibleProgramsHandler"/> service from MP-Config.
    /// </summary>
    [Export(typeof(IIncompatibleProgramsHandler), IsSingleton = true)]
    internal class IncompatibleProgramsHandler : IIncompatibleProgramsHandler
    {
        /// <summary>
        /// The service-side handler that makes every incompatibility decision; the composition
        /// container supplies it through the importing constructor.
        /// </summary>
        private readonly Syrora.AudiologyService.RestoreSettingsService.IIncompatibleProgramsHandler incompatibleProgramsHandler;

        /// <param name="incompatibleProgramsHandler">The service provided by MP-Config to handle incompatible programs </param>
        [ImportingConstructor]
        internal IncompatibleProgramsHandler(Syrora.AudiologyService.RestoreSettingsService.IIncompatibleProgramsHandler incompatibleProgramsHandler)
        {
            this.incompatibleProgramsHandler = incompatibleProgramsHandler;
        }

        /// <inheritdoc/>
        public void Clear(SessionData sessionData)
        {
            sessionData.ClearIncompatibleProgramsData();
        }

        /// <inheritdoc/>
        public bool IsIncompatibilityResolved(SessionData sessionData)
        {
            // Uses Get rather than GetOrCreate, so checking resolution does not create
            // incompatible-programs data on a session that has none.
            var incompatibleProgramsData = sessionData.GetIncompatibleProgramsData();
            var serviceIncompatibleProgramsData = incompatibleProgramsData.ToServiceIncompatibleProgramsData(sessionData.SessionId);
            return incompatibleProgramsHandler.IsIncompatibilityResolved(serviceIncompatibleProgramsData, sessionData.InstrumentSelection);
        }

        /// <inheritdoc/>
        public void SetRemovedIncompatiblePrograms(SessionData sessionData, StrictSide side, ProgramSetup[] removedPrograms)
        {
            // The null check runs before GetOrCreate, so a null argument leaves the session
            // unchanged.
            if (removedPrograms == null)
            {
                throw new ArgumentNullException(nameof(removedPrograms));
            }

            // GetOrCreate guarantees an internal object to merge into, even on the first call for
            // a session.
            var internalIncompatibleProgramsData = sessionData.GetOrCreateIncompatibleProgramsData();
            var serviceIncompatibleProgramsData = internalIncompatibleProgramsData.ToServiceIncompatibleProgramsData(sessionData.SessionId);

            incompatibleProgramsHandler.SetRemovedIncompatiblePrograms(serviceIncompatibleProgramsData, side, removedPrograms);
            // The handler works on the converted service object; this merge carries its result
            // back into the session's data, which later calls such as IsIncompatibilityResolved
            // read.
            serviceIncompatibleProgramsData.MergeToIncompatibleProgramsData(internalIncompatibleProgramsData);
        }

        /// <inheritdoc/>
        public void SetSelectSessionSettings(SessionData sessionData, StrictSide side, bool isSelectSessionSettingsHandled)
        {
            var internalIncompatibleProgramsData = sessionData.GetOrCreateIncompatibleProgramsData();
            var serviceIncompatibleProgramsData = internalIncompatibleProgramsData.ToServiceIncompatibleProgramsData(sessionData.SessionId);

            // Follows the same convert, delegate, merge-back order as
            // SetRemovedIncompatiblePrograms, recording for one side whether the
            // select-session-settings step has been handled.
            incompatibleProgramsHandler.SetSelectSessionSettings(serviceIncompatibleProgramsData, side, isSelectSessionSettingsHandled);
            serviceIncompatibleProgramsData.MergeToIncompatibleProgramsData(internalIncompatibleProgramsData);
        }
    }
}
