/*
 * Broadcasts finished sensors to trackers through a holder of the current subject. Until Start
 * runs, a ReplaySubject buffers every sensor so early subscribers miss nothing. Start then swaps
 * in a plain Subject that passes on only new sensors.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;

namespace Syrora.OneApp.Lib.Diagnostics.Performance.PerformanceMeasurement;

internal sealed class FinishedPerformanceSensorPublisher(): IFinishedPerformanceSensorTracker, IFinishedPerformanceSensorPublisher, IAppReadyService, IDisposable
{
    private readonly BehaviorSubject<ISubject<IFinishedPerformanceSensor>> _subjectHolder = new(new ReplaySubject<IFinishedPerformanceSensor>());

    public InitializationOrder Order => InitializationOrder.Initialized;

    public IDisposable Subscribe(IObserver<IFinishedPerformanceSensor> observer)
    {
        // Switch keeps each observer attached to whichever subject the holder holds, and moves it
        // over when Start swaps them.
        return _subjectHolder.Switch().Subscribe(observer);
    }

    public void Publish(IFinishedPerformanceSensor sensor)
    {
        _subjectHolder.Value.OnNext(sensor);
    }

    public void Start()
    {
        SwitchToRegularSubject();
    }

    public void Dispose()
    {
        var subject = _subjectHolder.Value;
        subject.OnCompleted();
        if (subject is IDisposable s) s.Dispose();
        // Completing the holder after its inner subject lets Switch deliver OnCompleted to
        // subscribers.
        _subjectHolder.OnCompleted();
        _subjectHolder.Dispose();
    }
    
    private void SwitchToRegularSubject()
    {
        // The new subject is installed before the old one is completed, so Publish calls from this
        // point on reach the new subject.
        var oldSubject = _subjectHolder.Value;
        
        var newSubject = new Subject<IFinishedPerformanceSensor>();
        _subjectHolder.OnNext(newSubject);
        
        oldSubject.OnCompleted();
        if (oldSubject is IDisposable s) s.Dispose();
    }
}
