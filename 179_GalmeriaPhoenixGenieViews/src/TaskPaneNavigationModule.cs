namespace Galmeria.Phoenix.GenieViews
{
    using System;
    using System.Collections.Generic;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// A single shared instance, so pending sub-view requests survive between a Navigate call and
    /// the later view activation.
    /// </summary>
    [Export(typeof(ITaskPaneNavigator), typeof(IPhoenixModule), IsSingleton = true)]
    public class TaskPaneNavigationModule : Module, ITaskPaneNavigator
    {
        #region [Fields]

        private readonly Lazy<IViewController> viewController;
        /// <summary>
        /// Maps a root view to the sub-view to open once that root view is activated; a second
        /// request for the same root before activation replaces the first.
        /// </summary>
        private readonly Dictionary<string, string> transitionRequests = new Dictionary<string, string>();

        #endregion

        #region [Dependency Injection]

        [ImportingConstructor]
        public TaskPaneNavigationModule(Lazy<IViewController> viewController, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.viewController = viewController;
        }

        #endregion

        #region [Public Overrides]

        /// <summary>
        /// Registers all required artifacts and performs necessary initialization procedures
        /// </summary>
        /// <remarks>
        /// Module initialization is performed in the foreground thread
        /// </remarks>
        public override void Initialize()
        {
            // Runs on the publisher thread so the pending sub-view is forwarded in the same step
            // that reports the root view as active.
            this.SubscribeToEvent<AfterNewViewActivated>(this.OnAfterNewViewActivated, EventThread.PublisherThread);
        }

        #endregion

        #region [ITaskPaneNavigator Members]

        /// <summary>
        /// Navigates to a specified view
        /// </summary>
        /// <param name="rootView">Root view to navigate to</param>
        /// <param name="subView">Optional subview to go the to root view</param>
        public void Navigate(string rootView, string subView)
        {
            // The Navigation module can only navigate to a root view, and forward the subview afterwards
            bool isRootViewShowing = this.viewController.Value.IsInActiveViews(rootView);

            // The active-view check above runs before this validation, so it is called even with a
            // null or empty root view.
            if (string.IsNullOrEmpty(rootView))
            {
                throw new ArgumentNullException("rootView", "No root view specified rootView");
            }
            else if (!string.IsNullOrEmpty(rootView) && !string.IsNullOrEmpty(subView))
            {
                if (!isRootViewShowing)
                {
                    // The sub-view cannot be selected until its root view exists, so it is parked
                    // and sent from OnAfterNewViewActivated.
                    this.transitionRequests[rootView] = subView;

                    this.TransitionToView(rootView);
                }
                else
                {
                    // The root view is already active, so no activation event will follow and the
                    // sub-view is selected right away.
                    this.TransitionToSubView(rootView, subView);
                }
            }
            else if (!string.IsNullOrEmpty(rootView))
            {
                // root view request directly to a view
                this.TransitionToView(rootView);
            }
        }

        #endregion

        #region [Private Methods]

        /// <summary>
        /// Updates the subscribed views with a possible transition request
        /// </summary>
        /// <param name="e">Arguments for having transitioned to new view</param>
        private void OnAfterNewViewActivated(AfterNewViewActivated e)
        {
            string subViewName;
            if (this.transitionRequests.TryGetValue(e.ViewName, out subViewName))
            {
                // Removed before forwarding, so each request is sent at most once even if the view
                // is activated again later.
                this.transitionRequests.Remove(e.ViewName);

                this.TransitionToSubView(e.ViewName, subViewName);
            }
        }

        /// <summary>
        /// Transitions the maincontent to a new view
        /// </summary>
        /// <param name="viewName">Name of the new view</param>
        private void TransitionToView(string viewName)
        {
            string navigationTask = this.GetNavigationTaskFromViewName(viewName);

            // The command name is "To_" plus the navigation task found for the view, e.g. a task
            // "Fitting" gives "To_Fitting".
            this.TryExecuteCommand("To_" + navigationTask);
        }

        /// <summary>
        /// Transitions to sub view defined by the parameter, and sends it to the parent defined by rootViewName.
        /// </summary>
        /// <param name="rootViewName">Name of the root view to transition to</param>
        /// <param name="subViewName">Name of the sub view to transition to</param>
        private void TransitionToSubView(string rootViewName, string subViewName)
        {
            // Each root view has its own selection command, e.g. root "Fitting" with sub-view
            // "Gain" runs "SelectViewInFitting" with "Gain" as its parameter.
            this.TryExecuteCommand("SelectViewIn" + rootViewName, subViewName);
        }

        #endregion

    }
}
