// Stand-in for Plugin.StoreReview: no app store on this host; the review prompt is recorded, never shown.
using System.Threading.Tasks;
using Plugin.StoreReview.Abstractions;

namespace Plugin.StoreReview.Abstractions
{
    public enum ReviewStatus
    {
        Error,
        Succeeded,
        Canceled
    }

    public interface IStoreReview
    {
        Task<ReviewStatus> RequestReview(bool testMode);
    }
}

namespace Plugin.StoreReview
{
    public sealed class StoreReviewImplementation : IStoreReview
    {
        public int RequestCount { get; private set; }

        // No store to show the prompt: the request is counted and reported as not shown.
        public Task<ReviewStatus> RequestReview(bool testMode)
        {
            RequestCount++;
            return Task.FromResult(ReviewStatus.Canceled);
        }
    }

    public static class CrossStoreReview
    {
        private static IStoreReview _current;

        public static bool IsSupported => true;

        public static IStoreReview Current => _current ??= new StoreReviewImplementation();
    }
}
