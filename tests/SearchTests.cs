using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CsvCount_ES;
using EsStandIn;
using Nest;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the Elasticsearch stand-in on the sample file, on the port of the tests' connection string.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        private readonly EsStandInServer server = new EsStandInServer(ESClientConfigureManager.Uris[0].Port, Path.Combine(AppContext.BaseDirectory, "sample.json"));

        public StandInFixture()
        {
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }
    }

    public class SearchTests : IClassFixture<StandInFixture>
    {
        [Fact]
        public void SearchByItemIDGivesItemWithNullValueReversedOrNull()
        {
            // The test expects A1 to come back with a null DuplicationID, and an unknown ID to
            // give null rather than an empty item.
            var item = ESItemAccess.SearchByItemID("A1");
            Assert.Equal("A1", item.ItemID);
            Assert.Null(item.DuplicationID);
            Assert.Null(ESItemAccess.SearchByItemID("Z9"));
        }

        [Fact]
        public void SearchByItemIDsGivesJustTheKnownItems()
        {
            var items = ESItemAccess.SearchByItemIDs(new List<string> { "B2", "Z9", "C3" });
            // Unknown Z9 is left out and the known items keep the order of the IDs given. A list
            // with no known ID gives an empty array, not null.
            Assert.Equal(new[] { "B2", "C3" }, items.Select(item => item.ItemID));
            Assert.Equal("D-100", items[0].DuplicationID);
            Assert.Empty(ESItemAccess.SearchByItemIDs(new List<string> { "Z9" }));
        }
    }

    /// <summary>
    /// Runs with nothing listening, until the test starts the stand-in itself.
    /// </summary>
    public class SearchFailureTests
    {
        [Fact]
        public void SearchGivesNullAndLogsWhenItFails()
        {
            var searchQuery = new SearchDescriptor<Item>()
                .Query(q => q.Bool(b => b.Must(m => m.QueryString(qs => qs.DefaultField(f => f.ItemID).Query("A1")))));
            // result starts non-null so the assertion proves Search itself set it to null.
            Item[] result = new Item[0];
            var errors = ESAccessTests.CaptureErrors(() => result = ESAccess.Search(searchQuery));
            Assert.Null(result);
            Assert.Contains("ESAccess SearchDetail Fail", errors);

            // The server answers a missing index with an error, not an exception.
            using (new StandInFixture())
            {
                result = new Item[0];
                errors = ESAccessTests.CaptureErrors(() => result = ESAccess.Search(searchQuery.Index("missing")));
                Assert.Null(result);
                Assert.Contains("index_not_found_exception", errors);
            }
        }
    }
}
