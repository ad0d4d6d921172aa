/*
 * Uploads a local file to a Firebase Storage path and turns the callback-based upload task into an
 * awaitable Task. Success and failure listeners complete a TaskCompletionSource, which is awaited
 * for at most 20 seconds; on timeout the upload is cancelled. The listeners are removed whatever
 * the outcome, and only then is a captured exception rethrown.
 */
using Android.Gms.Extensions;
using Android.Net;
using Android.Runtime;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Storage;
using Firebase.Storage;
using Java.IO;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

namespace Syrora.OneApp.Lib.Diagnostics.Firebase.Storage;

public sealed class FirebaseStorageWrapper : IFirebaseStorageWrapper
{
    /// <summary>
    /// Limits only how long the caller waits; the upload itself is stopped through Cancel when this
    /// passes.
    /// </summary>
    private static readonly TimeSpan TimeOut = TimeSpan.FromSeconds(20);

    /// <exception cref="TimeoutException"> Upload doesn't complete in a specified time.</exception>
    /// <exception cref="Exception"> Any firebase storage exception.</exception>
    public async Task PutFile(string destination, string fullFileName)
    {
        var reference = FirebaseStorage.Instance.Reference;
        var referenceToUpload = reference.Child(destination);

        using var file = new File(fullFileName);
        using var fileUri = Uri.FromFile(file);

        if (fileUri == null)
        {
            throw new ArgumentException("Invalid file", nameof(fullFileName));
        }

        var uploadTask = referenceToUpload.PutFile(fileUri);

        if (uploadTask == null)
        {
            throw new InvalidOperationException("Couldn't upload file");
        }

        var taskCompletionSource = new TaskCompletionSource();

        // Java.Lang.Exception derives from System.Exception, so the failure is passed straight to
        // SetException and rethrown by the await.
        using var onFailureListener = new OnFailureListener(taskCompletionSource.SetException);
        using var onSuccessListener = new OnSuccessListener(_ => taskCompletionSource.SetResult());

        _ = uploadTask.AddOnFailureListener(onFailureListener);

        _ = uploadTask.AddOnSuccessListener(onSuccessListener);

        Exception? exception = null;
        try
        {
            // WaitAsync throws TimeoutException after 20 seconds if neither listener has completed
            // the source.
            await taskCompletionSource.Task.WaitAsync(TimeOut);
        }
        catch (TimeoutException ex)
        {
            uploadTask.Cancel();

            exception = ex;
        }
        catch (Exception ex)
        {
            exception = ex;
        }

        // Removal happens before the using declarations dispose the listener objects at method
        // exit.
        _ = uploadTask.RemoveOnFailureListener(onFailureListener);
        _ = uploadTask.RemoveOnSuccessListener(onSuccessListener);

        if (exception != null)
        {
            throw exception;
        }
    }

    private sealed class OnSuccessListener : Java.Lang.Object, global::Android.Gms.Tasks.IOnSuccessListener
    {
        private readonly Action<StorageTask.SnapshotBase> _action;

        public OnSuccessListener(Action<StorageTask.SnapshotBase> action)
        {
            _action = action;
        }

        /// <summary>
        /// A null snapshot leaves the source incomplete, so the caller gets the TimeoutException
        /// instead of success.
        /// </summary>
        public void OnSuccess(Java.Lang.Object snapshot)
        {
            if (snapshot != null)
            {
                _action(snapshot.JavaCast<StorageTask.SnapshotBase>());
            }
        }
    }

    private sealed class OnFailureListener : Java.Lang.Object, global::Android.Gms.Tasks.IOnFailureListener
    {
        private readonly Action<Exception> _action;

        public OnFailureListener(Action<Exception> action)
        {
            _action = action;
        }

        public void OnFailure(Java.Lang.Exception e)
        {
            // As with success, a null exception completes nothing and the wait ends by timeout.
            if (e != null)
            {
                _action(e);
            }
        }
    }
}
