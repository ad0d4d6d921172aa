/*
 * Provides two volume-shaping helpers: CalculateSmoothing, a per-time gain factor, and an
 * observable gain that ramps from 0 back to 1 after Reset. The observable replays its latest value
 * to new subscribers and drives the ramp from a 100 ms Rx timer. It counts subscriptions, so
 * disposing the last one tears down the timer, subject and replay connection.
 */
namespace Syrora.SoundStudio.Player.Internal
{
    using Syrora.SoundStudio.Data.PlayerInterfaces;
    using Syrora.SoundStudio.Registration;
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;

    [Component(Lifecycle.Transient, Ownership.Internal, new Type[0])]
    internal class VolumeSmoothingProvider : IVolumeSmoothingProvider
    {
        private const double UnMuteTime = 1.0;
        private const double UnMuteInterval = 100.0;
        private const double VolumeRampUpTime = -100.0;
        private const double VolumeRampDownTime = -100.0;
        private const double TargetLevel = 1.0;

        /// <summary>
        /// Both ramp times are negative and each branch adds 0.0 times a ratio, so for finite
        /// inputs every path returns 1.0. A time of -150 enters the first branch and still yields 1
        /// + 0 = 1.
        /// </summary>
        public double CalculateSmoothing(double time, double duration)
        {
            double smoothing = 1.0;
            if (time < VolumeRampUpTime)
            {
                smoothing = 1.0 + ((0.0 * time) / VolumeRampUpTime);
            }
            else if ((duration - time) < VolumeRampDownTime)
            {
                smoothing = 1.0 + ((0.0 * (duration - time)) / VolumeRampDownTime);
            }
            return smoothing;
        }

        /// <summary>
        /// Each call creates an independent smoother that starts at 1.0.
        /// </summary>
        public static IResettableObservable<double> CreateUnMuteSmoother() => 
            new UnMuteSmoother();

        private class UnMuteSmoother : IResettableObservable<double>, IObservable<double>, IDisposable
        {
            /// <summary>
            /// Replay(1) is connected in the constructor, so every subscriber at once receives the
            /// current value.
            /// </summary>
            private readonly IConnectableObservable<double> lastValueObservable;
            private readonly IDisposable connectionSubscription;
            private readonly Subject<double> valueSubject = new Subject<double>();
            private IObservable<long> timer;
            private IDisposable timerSubscription;
            /// <summary>
            /// Number of live subscriptions: each Subscribe adds one, and disposing each returned
            /// handle removes one through Dispose.
            /// </summary>
            private int refCount;
            private double currentValue;

            public UnMuteSmoother()
            {
                this.timer = Observable.Timer(TimeSpan.FromMilliseconds(100.0), TimeSpan.FromMilliseconds(100.0));
                this.lastValueObservable = this.valueSubject.Replay<double>(1);
                this.connectionSubscription = this.lastValueObservable.Connect();
                // Starts at full level, so subscribers arriving before any Reset see 1.0.
                this.valueSubject.OnNext(1.0);
            }

            /// <summary>
            /// When the count reaches zero the timer field is set to null, which Reset, Subscribe
            /// and TimerCallback treat as the disposed marker.
            /// </summary>
            public void Dispose()
            {
                this.refCount--;
                lock (this.timer)
                {
                    if (this.timer == null)
                    {
                        throw new ObjectDisposedException("timer");
                    }
                    if (this.refCount <= 0)
                    {
                        this.Unsubscribe();
                        this.valueSubject.Dispose();
                        this.connectionSubscription.Dispose();
                        this.timer = null;
                    }
                }
            }

            /// <summary>
            /// Drops the level to 0 and starts the timer if no ramp is running; a Reset during a
            /// ramp restarts from 0 on the existing ticks. After disposal it does nothing.
            /// </summary>
            public void Reset()
            {
                if (this.timer != null)
                {
                    lock (this.timer)
                    {
                        if (this.timer != null)
                        {
                            if (this.timerSubscription == null)
                            {
                                this.timerSubscription = this.timer.Subscribe(new Action<long>(this.TimerCallback));
                            }
                            this.currentValue = 0.0;
                            this.valueSubject.OnNext(this.currentValue);
                        }
                    }
                }
            }

            public IDisposable Subscribe(IObserver<double> observer)
            {
                if (this.timer == null)
                {
                    throw new ObjectDisposedException("timer");
                }
                this.refCount++;
                IDisposable disposable = this.lastValueObservable.Subscribe(observer);
                // Disposing the composite ends the inner subscription and calls Dispose on this
                // smoother, which lowers refCount.
                return new CompositeDisposable { disposable, this };
            }

            /// <summary>
            /// Each 100 ms tick adds 0.1. Ten additions of 0.1 give 0.9999999999999999, which is
            /// not above 1.0, so the eleventh tick clamps to 1.0 and stops the timer; a ramp from 0
            /// therefore emits 11 steps over about 1.1 s.
            /// </summary>
            private void TimerCallback(long ignored)
            {
                // Copied to a local because Dispose may set the field to null; the check inside
                // the lock repeats the test for the same reason.
                IObservable<long> timer = this.timer;
                if (timer == null)
                {
                    return;
                }
                lock (timer)
                {
                    if (this.timer != null && this.timerSubscription != null)
                    {
                        this.currentValue += 0.1;
                        if (this.currentValue > 1.0)
                        {
                            this.currentValue = 1.0;
                            this.Unsubscribe();
                        }
                        this.valueSubject.OnNext(this.currentValue);
                    }
                }
            }

            /// <summary>
            /// Locks on the subscription itself so that concurrent callers dispose it only once.
            /// </summary>
            private void Unsubscribe()
            {
                IDisposable timerSubscription = this.timerSubscription;
                if (timerSubscription != null)
                {
                    lock (timerSubscription)
                    {
                        if (this.timerSubscription != null)
                        {
                            this.timerSubscription.Dispose();
                            this.timerSubscription = null;
                        }
                    }
                }
            }
        }
    }
}
