/*
 * Queues a one-time WorkManager job that keeps asking the audio focus manager for focus until it
 * is granted.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Work;
using Splat;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Android;

internal class AudioFocusRequestService : Java.Lang.Object, IAudioFocusRequestService
{
    /// <summary>
    /// Builds a new request on every access, so each EnqueueWork call schedules a separate job.
    /// </summary>
    private OneTimeWorkRequest AudioFocusWorkRequest =>
        new OneTimeWorkRequest.Builder(typeof(AudioFocusRequestWorker)).Build();

    public void EnqueueWork() => WorkManager.GetInstance(Application.Context).Enqueue(AudioFocusWorkRequest);
}

public class AudioFocusRequestWorker(Context context, WorkerParameters workerParams) : Worker(context, workerParams)
{
    private readonly IAudioFocusManager _audioFocusManager = Locator.Current.GetService<IAudioFocusManager>();
    private readonly TimeSpan _requestRetryDelay = TimeSpan.FromSeconds(1);

    public override ListenableWorker.Result DoWork()
    {
        // No retry limit: the worker thread blocks one second between attempts and returns success
        // only after RequestFocus returns true.
        while (!_audioFocusManager.RequestFocus())
        {
            Task.Delay(_requestRetryDelay).Wait();
        }

        return Result.InvokeSuccess();
    }
}
