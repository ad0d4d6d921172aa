/*
 * Publishes a bool availability value, with separate left and right resets and a Refresh.
 */
using System;
namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability;

public interface IUpdateAvailabilityTracker : IObservable<bool>
{
    void ResetLeft();

    void ResetRight();

    void Refresh();
}
