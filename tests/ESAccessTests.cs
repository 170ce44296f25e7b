/*
 * Tests NEST search serialization and Item deserialization through ESAccess, and the
 * slow-operation logging of PerformanceUtility, using a helper that collects what is written to
 * standard error.
 */
using System;
using System.IO;
using System.Threading;
using CsvCount_ES;
using Nest;
using Xunit;

// One test at a time: some swap Console.Error, the settings tests rewrite the config file and
// SearchFailureTests needs the stand-in stopped.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ESAccessTests
    {
        /// <summary>
        /// Swaps Console.Error for a StringWriter while the action runs and returns the text. The
        /// finally block restores the real stream even if an assertion inside throws, so later
        /// tests do not write into a dead writer.
        /// </summary>
        internal static string CaptureErrors(Action action)
        {
            var original = Console.Error;
            var writer = new StringWriter();
            Console.SetError(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(original);
            }
            return writer.ToString();
        }

        [Fact]
        public void SerializeGivesQueryJsonAndDeserializeGivesFields()
        {
            var json = ESAccess.Serialize(new SearchDescriptor<Item>().Size(1)
                .Query(q => q.Bool(b => b.Must(m => m.QueryString(qs => qs.DefaultField(f => f.ItemID).Query("A1"))))));
            Assert.Contains("\"query_string\"", json);
            // NEST camel-cases property names by default, so ItemID appears as itemID.
            Assert.Contains("\"default_field\":\"itemID\"", json);

            var item = ESAccess.Deserialize<Item>("{\"itemID\":\"A1\",\"duplicationID\":\"D-1\"}");
            Assert.Equal("A1", item.ItemID);
            Assert.Equal("D-1", item.DuplicationID);
        }

        [Fact]
        public void MonitorReturnsResultAndReportsOnlySlowOperations()
        {
            // A 50 ms trigger against a one-second sleep fires once before the operation returns,
            // so the text is logged. The 10 s interval gives no second line.
            var slow = CaptureErrors(() => Assert.Equal(1, PerformanceUtility.OperationTimedMonitor(
                TimeSpan.FromMilliseconds(50), TimeSpan.FromSeconds(10), "slow query", () => { Thread.Sleep(1000); return 1; })));
            Assert.Contains("slow query", slow);

            // A 10 s trigger never fires for an operation that returns at once, and the timer is
            // disposed on return, so nothing is written.
            var quick = CaptureErrors(() => Assert.Equal(2, PerformanceUtility.OperationTimedMonitor(
                TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(10), "quick query", () => 2)));
            Assert.Equal("", quick);
        }
    }
}
