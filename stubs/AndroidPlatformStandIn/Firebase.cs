// Stand-in for the Android platform APIs: the Firebase SDK (Crashlytics, Analytics, Storage) the app's Android classes call;
// no reporting service here: the switches and values set are kept, this install never crashed before. The storage bucket
// is a folder on this machine that keeps the uploaded files under their storage paths.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Firebase.Crashlytics
{
    public sealed class FirebaseCrashlytics : Java.Lang.Object
    {
        public static FirebaseCrashlytics Instance { get; } = new();

        public bool CollectionEnabled { get; private set; }

        public string UserId { get; private set; }

        public ConcurrentDictionary<string, string> CustomKeys { get; } = new();

        public bool DidCrashOnPreviousExecution() => false;

        public void SetUserId(string userId) => UserId = userId;

        public void SetCustomKey(string key, string value) => CustomKeys[key] = value;

        /// <summary>
        /// A null argument switches collection off here, whereas Crashlytics takes null as clearing
        /// the override, so the app's default setting applies again.
        /// </summary>
        public void SetCrashlyticsCollectionEnabled(Java.Lang.Boolean enabled) => CollectionEnabled = enabled?.BooleanValue() ?? false;
    }
}

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly ConditionalWeakTable<Android.Content.Context, FirebaseAnalytics> Instances = new();

        public bool CollectionEnabled { get; private set; }

        /// <summary>
        /// Each context gets its own instance here, whereas Firebase Analytics hands back one
        /// shared instance for the whole app.
        /// </summary>
        public static FirebaseAnalytics GetInstance(Android.Content.Context context) => Instances.GetValue(context, _ => new FirebaseAnalytics());

        public void SetAnalyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;
    }
}

namespace Firebase.Storage
{
    /// <summary>The app's default storage bucket: a folder (settable by the host) keeping each uploaded file under its path.</summary>
    public sealed class FirebaseStorage : Java.Lang.Object
    {
        public static FirebaseStorage Instance { get; } = new();

        public string BucketDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "firebase-storage");

        public StorageReference Reference => new(this, string.Empty);
    }

    /// <summary>A path in the bucket.</summary>
    public sealed class StorageReference : Java.Lang.Object
    {
        internal StorageReference(FirebaseStorage storage, string path)
        {
            Storage = storage;
            Path = path;
        }

        public FirebaseStorage Storage { get; }

        public string Path { get; }

        public StorageReference Child(string pathString)
        {
            var child = string.Join('/', pathString.Split('/', '\\').Where(segment => segment.Length > 0));
            return new(Storage, Path.Length == 0 ? child : Path + "/" + child);
        }

        /// <summary>Starts uploading the local file to this path.</summary>
        public UploadTask PutFile(Android.Net.Uri uri)
        {
            var upload = new UploadTask(this);
            upload.Start(uri.Path);
            return upload;
        }
    }

    public class StorageException : Java.Lang.Exception
    {
        public const int ErrorCanceled = -13040;
        public const int ErrorObjectNotFound = -13010;
        public const int ErrorUnknown = -13000;

        public StorageException(string message, int errorCode) : base(message) => ErrorCode = errorCode;

        public int ErrorCode { get; }
    }

    /// <summary>A storage operation running in the background, cancellable until it completes.</summary>
    public abstract class StorageTask : Android.Gms.Tasks.Task
    {
        private protected readonly CancellationTokenSource Cancellation = new();

        public bool IsCanceled { get; private set; }

        public bool Cancel()
        {
            if (!Complete(null, new StorageException("The operation was cancelled.", StorageException.ErrorCanceled)))
                return false;
            IsCanceled = true;
            Cancellation.Cancel();
            return true;
        }

        public StorageTask RemoveOnSuccessListener(Android.Gms.Tasks.IOnSuccessListener listener)
        {
            RemoveListener(listener);
            return this;
        }

        public StorageTask RemoveOnFailureListener(Android.Gms.Tasks.IOnFailureListener listener)
        {
            RemoveListener(listener);
            return this;
        }

        private protected void Finish(Java.Lang.Object result, Java.Lang.Exception failure) => Complete(result, failure);

        public abstract class SnapshotBase : Java.Lang.Object
        {
            public Java.Lang.Exception Error { get; init; }
        }
    }

    public sealed class UploadTask : StorageTask
    {
        private readonly StorageReference _reference;

        internal UploadTask(StorageReference reference) => _reference = reference;

        internal void Start(string localPath) => System.Threading.Tasks.Task.Run(async () =>
        {
            var target = Path.Combine(_reference.Storage.BucketDirectory, _reference.Path);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                await using (var source = File.OpenRead(localPath))
                await using (var destination = File.Create(target))
                    await source.CopyToAsync(destination, Cancellation.Token);
                // The snapshot is made only after the whole copy, so no progress is reported along
                // the way, unlike Firebase, whose upload reports bytes transferred as it runs.
                Finish(new TaskSnapshot(_reference, new FileInfo(target).Length), null);
            }
            catch (OperationCanceledException)
            {
                File.Delete(target);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                Finish(null, new StorageException(e.Message, e is FileNotFoundException ? StorageException.ErrorObjectNotFound : StorageException.ErrorUnknown));
            }
        });

        public sealed class TaskSnapshot : SnapshotBase
        {
            internal TaskSnapshot(StorageReference storage, long bytes)
            {
                Storage = storage;
                BytesTransferred = bytes;
                TotalByteCount = bytes;
            }

            public StorageReference Storage { get; }

            public long BytesTransferred { get; }

            public long TotalByteCount { get; }
        }
    }
}
