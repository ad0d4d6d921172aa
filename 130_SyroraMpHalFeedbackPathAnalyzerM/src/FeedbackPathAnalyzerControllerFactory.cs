/*
 * Creates one feedback path analyzer controller per session id. Each controller gets the workflow
 * processor, configuration and logger provider that the factory received when it was built.
 */
namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    using Syrora.MpHal.LoggingInterface;
    using Syrora.MpHal.WorkflowProcessor;

    internal class FeedbackPathAnalyzerControllerFactory : IFeedbackPathAnalyzerControllerFactory
    {
        private readonly IWorkflowProcessor workflowProcessor;
        private readonly IFpaConfiguration configuration;
        private readonly ILoggerProvider loggerProvider;

        public FeedbackPathAnalyzerControllerFactory(IWorkflowProcessor workflowProcessor, IFpaConfiguration configuration, ILoggerProvider loggerProvider)
        {
            this.workflowProcessor = workflowProcessor ?? throw new System.ArgumentNullException(nameof(workflowProcessor));
            this.configuration = configuration ?? throw new System.ArgumentNullException(nameof(configuration));
            // Unlike the two dependencies above, the logger provider is not checked, so a null one
            // is passed on to every controller created here.
            this.loggerProvider = loggerProvider;
        }

        public IFeedbackPathAnalyzerController Create(string sessionId)
        {
            return new FeedbackPathAnalyzerController(this.workflowProcessor, this.configuration, sessionId, this.loggerProvider);
        }
    }
}
