/*
 * Tracks single-instance ownership through named system mutexes that every process on the machine
 * can see. ObtainMutexes tries to create and own each named mutex. It keeps the mutexes it created
 * and clears a flag when any name already existed. ZeroInstanceRunningOnMachine reports that flag,
 * which is true before the first call. Release later releases and disposes the kept mutexes.
 */
namespace Galmeria.Phoenix.Application.Bootstrapper
{
    public static class SingleInstanceHandler
    {
        private static bool wereAllMutexesObtained = true;
        private static readonly List<Mutex> mutexes = new();
        private static readonly object mutexLock = new();

        /// <summary>
        /// Do not run this method on the main thread. The method may cause the main thread to block.
        /// </summary>
        public static void ObtainMutexes(IEnumerable<string> mutexNames)
        {
            lock (mutexLock)
            {
                wereAllMutexesObtained = true;
                foreach (string mutexName in mutexNames)
                {
                    // mutexResult is the createdNew flag: it is true only when this call created
                    // the mutex, which is also the only case in which initial ownership is
                    // granted.
                    Mutex mutex = new(true, mutexName, out bool mutexResult);
                    if (mutexResult)
                    {
                        mutexes.Add(mutex);
                        continue;
                    }
                    wereAllMutexesObtained = false;
                }
            }
        }
        public static bool ZeroInstanceRunningOnMachine()
        {
            return wereAllMutexesObtained;
        }
        public static void Release()
        {
            try
            {
                lock (mutexLock)
                {
                    // ReleaseMutex throws unless called on the owning thread; an exception ends
                    // the loop before Clear and is swallowed by the catch below.
                    mutexes.ForEach(mutex =>
                    {
                        mutex.ReleaseMutex();
                        mutex.Dispose();
                    });
                    mutexes.Clear();
                }
            }
            catch (Exception)
            {
                // Intentionally left blank
            }
        }
    }
}
