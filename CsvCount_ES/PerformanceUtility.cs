using System;
using System.Diagnostics;
using System.Threading;
namespace CsvCount_ES
{
    public static class PerformanceUtility
    {
        public static readonly TimeSpan DefaultTriggerTimeSpan = TimeSpan.FromSeconds(5);
        public static readonly TimeSpan DefaultIntervalTimeSpan = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Runs the operation and returns its result. While it is still running after the trigger,
        /// the text and the time taken are logged, then again every interval until it returns.
        /// </summary>
        public static T OperationTimedMonitor<T>(TimeSpan trigger, TimeSpan interval, string text, Func<T> operation)
        {
            var watch = Stopwatch.StartNew();
            using (new Timer(_ => LogService.WriteError(string.Format("Operation still running after {0} ms: {1}", watch.ElapsedMilliseconds, text)),
                null, trigger, interval))
            {
                return operation();
            }
        }
    }
}
