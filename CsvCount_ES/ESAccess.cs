/*
 * Runs NEST searches against Elasticsearch and returns the results at three levels of detail.
 * SearchDetail builds a client from the shared ESClientConfigureManager.ConnectSetting and wraps
 * the search in PerformanceUtility.OperationTimedMonitor, passing along the serialized query. It
 * logs failures and returns null for them, and resets the placeholder DuplicationID on Item
 * documents. Search turns that response into an array, and SearchTop takes the first element of
 * it. Serialize and Deserialize use the same client's JSON serializer.
 */
using Nest;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Elasticsearch.Net;
namespace CsvCount_ES
{
    public class ESAccess
    {
        public static T[] Search<T>(SearchDescriptor<T> searchQuery) where T : class
        {
            // Null here means a failed search, whether the response was invalid or the call threw,
            // so callers can tell it from an empty array of no hits.
            var response = SearchDetail(searchQuery);
            if (response == null)
                return null;
            else if (response.Documents == null)
                return new T[0];
            else
                return response.Documents.ToArray();
        }

        public static T SearchTop<T>(SearchDescriptor<T> searchQuery) where T : class
        {
            var result = Search(searchQuery);
            // A failed search and a search with no hits both give null for reference types.
            if (result == null) return default(T);
            return result.FirstOrDefault();
        }

        public static ISearchResponse<T> SearchDetail<T>(SearchDescriptor<T> searchQuery) where T : class
        {
            var client = new ElasticClient(ESClientConfigureManager.ConnectSetting);
            // This stays null if the search throws, and the connection settings enable throwing,
            // so the catch below also ends in null.
            ISearchResponse<T> response = null;
            try
            {
                response = PerformanceUtility.OperationTimedMonitor(
                        PerformanceUtility.DefaultTriggerTimeSpan, PerformanceUtility.DefaultIntervalTimeSpan, Serialize(searchQuery),
                        () => client.Search<T>(searchQuery));
                // A server-side error, such as a missing index, comes back without an exception.
                if (!response.IsValid)
                {
                    LogService.WriteError("ESAccess SearchDetail Fail: " + response.DebugInformation);
                    return null;
                }
                // Only Item results are touched: a DuplicationID holding ESItemAccess.NullValue is
                // turned back into null.
                var isEnableReverseNullValue = typeof(T) == typeof(Item);
                if (isEnableReverseNullValue)
                {
                    foreach (var doc in response.Documents)
                    {
                        ReverseNullValueForQuery(doc as Item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteError("ESAccess SearchDetail Fail", ex);
            }
            return response;
        }

        public static void ReverseNullValueForQuery(Item item)
        {
            if (item.DuplicationID == ESItemAccess.NullValue)
            {
                item.DuplicationID = null;
            }
        }

        public static string Serialize<T>(T obj) where T : class
        {
            try
            {
                var client = new ElasticClient(ESClientConfigureManager.ConnectSetting);
                using (var ms = new MemoryStream())
                {
                    client.RequestResponseSerializer.Serialize(obj, ms, SerializationFormatting.Indented);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch
            {
                // A serialization failure gives an empty string rather than an exception, so the
                // monitored search still runs.
                return "";
            }
        }

        public static T Deserialize<T>(string json) where T : class
        {
            var client = new ElasticClient(ESClientConfigureManager.ConnectSetting);
            // Unlike Serialize, this has no catch, so malformed JSON throws to the caller.
            return client.RequestResponseSerializer.Deserialize<T>(new MemoryStream(Encoding.UTF8.GetBytes(json)));
        }
    }
}
