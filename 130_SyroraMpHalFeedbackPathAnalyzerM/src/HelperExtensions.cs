/*
 * Small array and wait helpers. They take a median from an array the caller has already sorted,
 * combine arrays element by element, and turn a ManualResetEventSlim into an awaitable task
 * through a thread-pool wait registration.
 */
namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    internal static class HelperExtensions
    {
        /// <summary>
        /// The input must already be sorted. An even length averages the two middle items, so {1,
        /// 3, 5, 7} gives (3 + 5) / 2 = 4. An odd length takes the middle item, so {1, 3, 5} gives
        /// 3. An empty array throws IndexOutOfRangeException.
        /// </summary>
        internal static double GetMedian(this double[] sortedList)
        {
            double output;

            if (sortedList.Length % 2 == 0)
            {
                output = (sortedList[sortedList.Length / 2] + sortedList[(sortedList.Length / 2) - 1]) / 2;
            }
            else
            {
                output = sortedList[((sortedList.Length - 1) / 2)];
            }

            return output;
        }

        internal static double[] Add(this double[] arr1, double[] arr2)
        {
            // Zip stops at the shorter array, so {1, 2, 3} plus {10, 20} gives {11, 22}.
            return arr1.Zip(arr2, (x, y) => x + y).ToArray();
        }

        internal static double[] Add(this double[] arr1, double constant)
        {
            return arr1.Select(x => x + constant).ToArray();
        }

        internal static double[] Subtract(this double[] arr1, double[] arr2)
        {
            return arr1.Zip(arr2, (x, y) => x - y).ToArray();
        }

        internal static Task WaitOneAsync(this ManualResetEventSlim waitHandle)
        {
            return WaitOneAsync(waitHandle.WaitHandle);
        }

        private static Task WaitOneAsync(this WaitHandle waitHandle)
        {
            if (waitHandle is null)
            {
                throw new System.ArgumentNullException(nameof(waitHandle));
            }

            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // A timeout of -1 means the task completes only once the handle is signaled, with no
            // timeout and no cancellation. RunContinuationsAsynchronously keeps awaiting code off
            // the thread-pool callback.
            var rwh = ThreadPool.RegisterWaitForSingleObject(waitHandle, (_, __) => tcs.TrySetResult(true), null, -1, executeOnlyOnce: true);

            var task = tcs.Task;
            // Removes the wait registration once the task completes, so it is not kept after use.
            task.ContinueWith(_ => rwh.Unregister(null), TaskScheduler.Default);
            return task;
        }
    }
}
