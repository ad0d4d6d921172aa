/*
 * Exposes the current ApplicationStatus with Running, Stopped and Faulted shortcuts, and changes
 * it either directly or to Faulted with an exception.
 */
using System;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface IApplicationStatusController
    {
        ApplicationStatus Status { get; }
        bool IsRunning { get; }
        bool IsStopped { get; }
        bool IsFaulted { get; }

        void ChangeToFaulted(Exception exception);
        void ChangeStatus(ApplicationStatus newStatus);
    }
}
