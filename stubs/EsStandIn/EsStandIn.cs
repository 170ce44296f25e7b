// A stand-in for an Elasticsearch 7 server, not Elasticsearch itself: it answers only what NEST
// 7.17.5 sends for the CsvCountES searches (the product check, the ping and index searches with
// bool/must query_string clauses), from documents loaded out of a JSON file of index name to array
// of documents. Usage: EsStandIn <port> <file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace EsStandIn
{
    public class EsStandInServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, JsonElement[]> indices;

        public EsStandInServer(int port, string file)
        {
            indices = JsonSerializer.Deserialize<Dictionary<string, JsonElement[]>>(File.ReadAllText(file));
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
        }

        public static void Main(string[] args)
        {
            new EsStandInServer(int.Parse(args[0]), args[1]).Start();
            Console.WriteLine("Elasticsearch stand-in listening on port {0}", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; } // stopped
                    Answer(context);
                }
            });
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            response.Headers["X-elastic-product"] = "Elasticsearch";
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            object body = null;
            if (request.Url.AbsolutePath == "/")
            {
                if (request.HttpMethod == "GET")
                    body = new { version = new { number = "7.17.0" }, tagline = "You Know, for Search" };
            }
            else if (request.HttpMethod == "POST" && path.Length == 2 && path[1] == "_search")
            {
                if (indices.TryGetValue(path[0], out var documents))
                {
                    using (var query = JsonDocument.Parse(request.InputStream))
                        body = Search(path[0], documents, query.RootElement);
                }
                else
                {
                    response.StatusCode = 404;
                    var error = new { type = "index_not_found_exception", reason = string.Format("no such index [{0}]", path[0]), index = path[0] };
                    body = new { error = new { root_cause = new[] { error }, error.type, error.reason, error.index }, status = 404 };
                }
            }
            else
                response.StatusCode = 400;
            if (body != null)
            {
                response.ContentType = "application/json";
                JsonSerializer.Serialize(response.OutputStream, body);
            }
            response.Close();
        }

        private static object Search(string index, JsonElement[] documents, JsonElement search)
        {
            // A search without a bool query holding a must array is not handled here, whereas
            // Elasticsearch treats a search with no query as match_all.
            var clauses = search.GetProperty("query").GetProperty("bool").GetProperty("must").EnumerateArray()
                .Select(clause => clause.GetProperty("query_string")).ToList();
            var size = search.TryGetProperty("size", out var sizeValue) ? sizeValue.GetInt32() : 10;
            var matches = documents.Select((document, position) => new { document, position })
                .Where(hit => clauses.All(clause => Matches(hit.document, clause))).ToList();
            // took is fixed at 1, and every hit scores 1.0 in file order with its position as _id,
            // unlike Elasticsearch, which measures the time, sorts by relevance score and returns
            // each document's own ID.
            return new
            {
                took = 1,
                timed_out = false,
                _shards = new { total = 1, successful = 1, skipped = 0, failed = 0 },
                hits = new
                {
                    total = new { value = matches.Count, relation = "eq" },
                    max_score = matches.Count == 0 ? (double?)null : 1.0,
                    hits = matches.Take(size).Select(hit => new { _index = index, _id = hit.position.ToString(), _score = 1.0, _source = hit.document })
                }
            };
        }

        /// <summary>
        /// query_string's OR of its quoted phrases and bare words, each compared whole with the
        /// document's default field, case aside.
        /// </summary>
        private static bool Matches(JsonElement document, JsonElement queryString)
        {
            if (!document.TryGetProperty(queryString.GetProperty("default_field").GetString(), out var value) || value.ValueKind != JsonValueKind.String)
                return false;
            return Regex.Matches(queryString.GetProperty("query").GetString(), "\"([^\"]*)\"|(\\S+)")
                .Any(term => string.Equals(term.Groups[1].Success ? term.Groups[1].Value : term.Groups[2].Value, value.GetString(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
