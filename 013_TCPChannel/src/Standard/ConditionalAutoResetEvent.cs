/*
 * Wait blocks in up to CheckAttemptCount slices, each ending on Set or when the time left runs
 * out, and tests the exit condition after every slice; Set wakes the current waiter. Are, Stop and
 * Lock belong to the instance, and the first slice of each Wait replaces Are, so a Set made before
 * Wait starts has no effect on it.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace TCPChannel.Standard
{
    /// <summary>
    /// Waits until a condition holds, re-checking it after each Set or time slice; a fresh
    /// AutoResetEvent is made for each call to Wait.
    /// </summary>
    public class ConditionalAutoResetEvent : IDisposable
    {
        public int CheckAttemptCount { get; set; } = 32;
        public Stopwatch Stop { get; } = new Stopwatch();
        /// <summary>
        /// Returns true as soon as exit returns true after a wake-up; the condition is first tested
        /// only after the first slice ends. Returns false on dispose, on timeout, after
        /// CheckAttemptCount slices, or on any exception.
        /// </summary>
        public bool Wait(Func<bool> exit, int timeoutMs)
        {
            try
            {
                if(IsDisposed)
                    return false;
                int timeleft = timeoutMs;
                for (int i = 0; i < CheckAttemptCount; i++)
                {
                    lock (Lock)
                    {
                        if (i == 0)
                        {
                            DisposeAre();
                            Are = new AutoResetEvent(false);
                        }
                        // Stop is restarted each slice, so it measures only the latest wait.
                        Stop.Restart();
                    }

                    Are.WaitOne(timeleft);
                    if (IsDisposed)
                        return false;
                    if (exit?.Invoke() == true)
                        return true;

                    if (Stop.ElapsedMilliseconds > timeoutMs)
                    {
                        return false;
                    }
                    // The time left shrinks by each slice's length: with timeoutMs 100 and a Set
                    // at 30 ms while exit is false, the next slice waits at most 70 ms.
                    timeleft -= (int) Stop.ElapsedMilliseconds;
                    if (timeleft <= 0)
                    {
                        return false;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs under Lock, so it cannot touch Are while Wait is swapping it or Dispose is
        /// releasing it; with no event yet it does nothing.
        /// </summary>
        public void Set()
        {
            lock (Lock)
            {
                try
                {
                    Are?.Set();
                }
                catch
                {
                }
            }
        }

        public AutoResetEvent Are { get; private set; }
        public bool IsDisposed { get; private set; }

        private void DisposeAre()
        {
            lock (Lock)
            {
                try
                {
                    Are?.Dispose();
                }
                catch
                {
                }
                finally
                {
                    Are = null;
                }
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
            DisposeAre();
        }

        public Object Lock { get; } = new Object();
    }
}
