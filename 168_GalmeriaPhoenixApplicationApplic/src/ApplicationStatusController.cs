/*
 * Holds the application's current status as a single-instance service and announces every change
 * through the event aggregator. Callers set the status with ChangeStatus or ChangeToFaulted. Both
 * go through one private method that stores the value and then publishes an
 * ApplicationStatusChangedEvent carrying the new status and, for a fault, the exception. The Is*
 * properties only compare the stored value.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    using System;

    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Exports an implementation of the <see cref="IApplicationStatusController"/> interface.
    /// </summary>
    [Export(typeof(IApplicationStatusController), IsSingleton = true)]
    public sealed class ApplicationStatusController : IApplicationStatusController
    {
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Starts at the default value of ApplicationStatus and changes only through
        /// ChangeStatusCore.
        /// </summary>
        private ApplicationStatus status;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationStatusController"/> class.
        /// </summary>
        /// <param name="eventAggregator">
        /// Imports an object providing access to the <see cref="IEventAggregator"/> methods.
        /// </param>
        [ImportingConstructor]
        public ApplicationStatusController(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <inheritdoc/>
        public ApplicationStatus Status
        {
            get { return this.status; }
        }

        /// <inheritdoc/>
        public bool IsRunning
        {
            get { return this.status == ApplicationStatus.Running; }
        }

        /// <inheritdoc/>
        public bool IsStopped
        {
            get { return this.status == ApplicationStatus.Stopped; }
        }

        /// <inheritdoc/>
        public bool IsFaulted
        {
            get { return this.status == ApplicationStatus.Faulted; }
        }

        /// <inheritdoc/>
        public void ChangeToFaulted(Exception exception)
        {
            this.ChangeStatusCore(ApplicationStatus.Faulted, exception);
        }

        /// <inheritdoc/>
        public void ChangeStatus(ApplicationStatus newStatus)
        {
            this.ChangeStatusCore(newStatus, null);
        }

        private void ChangeStatusCore(ApplicationStatus newStatus, Exception exception)
        {
            // An exception may only accompany Faulted; ChangeStatus(Faulted) is allowed and
            // publishes a null exception.
            if (newStatus != ApplicationStatus.Faulted && exception != null)
            {
                throw new InvalidOperationException($"New status is '{newStatus}', but exception object passed.");
            }

            // The field is written before publishing, so subscribers that read Status see the new
            // value; a change to the same status is still published.
            this.status = newStatus;
            this.eventAggregator.Publish<ApplicationStatusChangedEvent>(new ApplicationStatusChangedEvent
            {
                Status = newStatus,
                Exception = exception
            });
        }
    }
}
