using System;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.InSituAudiometryManager;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.WorkflowProcessor;

namespace Syrora.MpHal.InSituAudiometryManager
{
    /// <summary>
    /// Factory for creating in-situ controller objects
    /// </summary>
    internal class InSituControllerFactory : IInSituControllerFactory
    {
        /// <summary>
        /// One factory shares these services across every controller it creates; only the session
        /// id and port vary per controller.
        /// </summary>
        private readonly IWorkflowProcessor workflowProcessor;
        private readonly ILoggerProvider loggerProvider;
        private readonly IChipService chipService;
        private readonly IInSituEventCallbackHandler inSituEventCallbackHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="InSituControllerFactory" /> class.
        /// </summary>
        /// <param name="workflowProcessor">The workflow processor.</param>
        /// <param name="chipService">The chip service.</param>
        /// <param name="inSituEventCallbackHandler">The in-situ events callback handler.</param>
        /// <param name="loggerProvider">The logger provider.</param>
        public InSituControllerFactory(
            IWorkflowProcessor workflowProcessor,
            IChipService chipService,
            IInSituEventCallbackHandler inSituEventCallbackHandler,
            ILoggerProvider loggerProvider)
        {
            this.workflowProcessor = workflowProcessor ?? throw new ArgumentNullException(nameof(workflowProcessor));
            this.chipService = chipService ?? throw new ArgumentNullException(nameof(chipService));
            this.inSituEventCallbackHandler = inSituEventCallbackHandler ?? throw new ArgumentNullException(nameof(inSituEventCallbackHandler));
            // The logger provider may be null, which turns off logging in created controllers.
            this.loggerProvider = loggerProvider;
        }

        /// <summary>
        /// Creates a in-situ controller with the specified inputs.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="port">The port.</param>
        /// <returns>The in-situ controller object.</returns>
        public IInSituController Create(string sessionId, string port)
        {
            // Every call returns a new controller in the uninitialized state, so callers must keep
            // the instance for a session and port rather than create one per operation.
            return new InSituController(
                sessionId,
                port,
                workflowProcessor,
                chipService,
                inSituEventCallbackHandler,
                loggerProvider);
        }
    }
}
