/*
 * Runs an action over a collection on dedicated background threads instead of the thread pool,
 * optionally with a chosen stack size. The static overloads default the thread count to the
 * processor count and build a FullParallelWrapper. Its ForEach deals items round-robin into one
 * list per thread, starts the threads, polls until each has reported finished and then rethrows a
 * recorded exception. Each thread works through its own list serially.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace JalvaRel.PdExpert
{
    /// <summary>
    /// Максимально ручное и уродливое распараллеливание
    /// </summary>
    public static class FullParallel
    {
        /// <summary>
        /// Выполнить Foreach параллельно на ручных потоках без учета размера стека
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="body"></param>
        public static void ForEach<T>(IEnumerable<T> items, Action<T> body)
        {
            var cores = Environment.ProcessorCount;
            // A null stack size starts each thread with the default stack size.
            FullParallel.ForEach(items, cores, null, body);
        }
        /// <summary>
        /// Выполнить Foreach параллельно на ручных потоках c учетом размера стека
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="body"></param>
        public static void ForEach<T>(IEnumerable<T> items, int stacksize, Action<T> body)
        {
            var cores = Environment.ProcessorCount;
            FullParallel.ForEach(items, cores, stacksize, body);
        }

        public static void ForEach<T>(IEnumerable<T> items, int parallelism, int? stacksize, Action<T> body)
        {
            var wrapper = new FullParallelWrapper<T>(body) { Paralellism = parallelism, StackSize = stacksize };
            wrapper.ForEach(items);
        }
    }

    public sealed class FullParallelWrapper<T>
    {
        private readonly Action<T> _body;
        private int? _stackSize;
        private int _paralellism = 4;
        /// <summary>
        /// Counts threads that have ended, whether they succeeded or failed. It is volatile so the
        /// polling loop sees each increment, and increments take _lock because several threads can
        /// finish at once.
        /// </summary>
        private volatile int _finished;
        private readonly object _lock = new object();

        public FullParallelWrapper(Action<T> body)
        {
            this._body = body;
        }
        public int Paralellism { get => this._paralellism; set => this._paralellism = value; }
        public int? StackSize { get => this._stackSize; set => this._stackSize = value; }
        public Exception Exceprion { get; private set; }

        public void ForEach(IEnumerable<T> items)
        {
            this._finished = 0;
            var xf = new List<List<T>>();
            for (var i = 0; i < this._paralellism; i++)
            {
                xf.Add(new List<T>());
            }

            // Items are dealt round-robin, so 5 items with parallelism 2 give lists [0,2,4] and
            // [1,3]. The whole sequence is read before any thread starts. Parallelism must be at
            // least 1 when items is not empty, or xf[0] is out of range.
            int index = 0;
            foreach (T item in items)
            {
                xf[index].Add(item);
                index++;
                if (index >= this._paralellism)
                {
                    index = 0;
                }
            }

            for (var i = 0; i < this._paralellism; i++)
            {
                if (this._stackSize.HasValue)
                {
                    new Thread(this.ProcessChunk, this._stackSize.Value) { IsBackground = true }.Start(xf[i]);
                }
                else
                {
                    new Thread(this.ProcessChunk) { IsBackground = true }.Start(xf[i]);
                }
            }

            // Polls in 10 ms steps and exits only after every thread has run the finally block in
            // ProcessChunk.
            while (this._finished < this._paralellism)
            {
                Thread.Sleep(10);
            }

            // If several threads fail, only the exception stored last is thrown.
            if (this.Exceprion != null)
            {
                throw this.Exceprion;
            }
        }

        private void ProcessChunk(object state)
        {
            try
            {
                // A thread with an empty list does no work but still counts as finished.
                if (state is List<T> cast && cast.Count != 0)
                {
                    foreach (T item in cast)
                    {
                        this._body(item);
                    }
                }

                return;
            }
            catch (Exception e)
            {
                // The first exception ends this thread's remaining items, while other threads keep
                // running.
                this.Exceprion = e;
                return;
            }
            finally
            {
                // The increment sits in finally so a failing chunk still counts; otherwise the
                // wait loop in ForEach would never end.
                lock (this._lock)
                {
                    this._finished += 1;
                }
            }
        }
    }
}
