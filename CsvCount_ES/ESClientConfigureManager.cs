/*
 * Builds the shared Elasticsearch connection settings once, in the static constructor, from the
 * "ESDatabase" connection string. That string is parsed into name/value pairs, and defaults stand
 * in for missing names. The host and port lists are paired into node URIs for a static connection
 * pool. Any config error thrown here surfaces as a TypeInitializationException on first use of the
 * class. ESAccess builds every client from ConnectSetting.
 */
using System.Text.RegularExpressions;
using System.Configuration;
using System.Collections.Generic;
using System;
using Nest;
using Elasticsearch.Net;
namespace CsvCount_ES
{
    public sealed class ESClientConfigureManager
    {
        #region PrivateConst
        private const string ConnectionStringIndex = "ESDatabase";
        private const string HostIndex = "host";
        private const string PortIndex = "port";
        private const string DefaultIndexIndex = "defaultIndex";
        private const string RequestTimeout = "requesttimeout";
        #endregion

        public static List<Uri> Uris { get; private set; }
        public static string DefaultIndex { get; private set; }
        public static ConnectionSettings ConnectSetting { get; private set; }

        static ESClientConfigureManager()
        {
            //Setting ES
            var keyValue = ConfigurationManager.ConnectionStrings[ConnectionStringIndex].ConnectionString;
            // Pairs are "name=value" split on ';', empty ones (as after a trailing ';') skipped. A
            // pair without '=' makes sp[1] throw, and a later duplicate name overwrites an earlier one.
            var splitValue = keyValue.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // The dictionary uses the default case-sensitive comparer, so "Host=..." would not
            // match "host" and the default host would be used.
            var nvPair = new Dictionary<string, string>();
            foreach (var kv in splitValue)
            {
                // Only the text between the first and second '=' is kept: "a=b=c" stores "b" under
                // "a".
                var sp = kv.Split('=');
                nvPair[sp[0]] = sp[1];
            }

            var hostValue = GetValueByName(nvPair, HostIndex, "es-host.example");
            var portValue = GetValueByName(nvPair, PortIndex, "19235");
            var hostSplitValue = hostValue.Split('|');
            var portSplitValue = portValue.Split('|');
            if (hostSplitValue == null || portSplitValue == null || hostSplitValue.Length < 1 || portSplitValue.Length < 1)
                throw new Exception("Unable get the elasticsearch config pool setting.");
            else
            {
                Uris = new List<Uri>();
                if (hostSplitValue.Length == portSplitValue.Length)
                {
                    for (int i = 0; i < hostSplitValue.Length; i++)
                    {
                        var hostWithProtocol = Regex.IsMatch(hostSplitValue[i], "://") ? hostSplitValue[i] : string.Format("http://{0}", hostSplitValue[i]);
                        Uris.Add(new Uri(string.Format("{0}:{1}", hostWithProtocol, portSplitValue[i])));
                    }
                }
                else if (hostSplitValue.Length > 1 && portSplitValue.Length == 1)
                {
                    // Several hosts with a single port: every host uses that port, e.g. "h1|h2"
                    // with "9200" gives h1:9200 and h2:9200.
                    for (int i = 0; i < hostSplitValue.Length; i++)
                    {
                        var hostWithProtocol = Regex.IsMatch(hostSplitValue[i], "://") ? hostSplitValue[i] : string.Format("http://{0}", hostSplitValue[i]);
                        Uris.Add(new Uri(string.Format("{0}:{1}", hostWithProtocol, portSplitValue[0])));
                    }
                }
                else if (hostSplitValue.Length == 1 && portSplitValue.Length > 1)
                {
                    // One host with several ports gives one URI per port on that same host.
                    var hostWithProtocol = Regex.IsMatch(hostSplitValue[0], "://") ? hostSplitValue[0] : string.Format("http://{0}", hostSplitValue[0]);
                    for (int i = 0; i < portSplitValue.Length; i++)
                    {
                        Uris.Add(new Uri(string.Format("{0}:{1}", hostWithProtocol, portSplitValue[i])));
                    }
                }
                else
                {
                    // Reached when both lists have more than one entry but differ in length, e.g.
                    // three hosts and two ports.
                    throw new Exception("The elasticsearch config pool setting is error.");
                }
            }
            var connectPool = new StaticConnectionPool(Uris);
            var defaultIndex = GetValueByName(nvPair, DefaultIndexIndex, "lantetor");
            DefaultIndex = defaultIndex;
            // int.Parse throws on a non-numeric value. The one value, in milliseconds (default
            // 100000, i.e. 100 s), serves as the request, dead, ping and max-retry timeout.
            var timeOut = int.Parse(GetValueByName(nvPair, RequestTimeout, "100000"));
            // ThrowExceptions makes failed calls throw instead of only returning an invalid
            // response, which is why ESAccess catches. DisableDirectStreaming keeps request and
            // response bodies, so DebugInformation in the error log can include them.
            ConnectSetting = new ConnectionSettings(connectPool)
                .BasicAuthentication("<username>", "<password>")
                .DefaultIndex(defaultIndex)
                .ThrowExceptions()
                .DisableDirectStreaming(true)
                .RequestTimeout(TimeSpan.FromMilliseconds(timeOut))
                .ConnectionLimit(10000)
                .DeadTimeout(TimeSpan.FromMilliseconds(timeOut))
                .PingTimeout(TimeSpan.FromMilliseconds(timeOut))
                .MaxRetryTimeout(TimeSpan.FromMilliseconds(timeOut));
        }

        /// <summary>
        /// A name that is present with an empty value returns "" rather than the default.
        /// </summary>
        private static string GetValueByName(Dictionary<string, string> nvPair, string name, string defaultValue)
        {
            string value = null;
            if (nvPair.TryGetValue(name, out value))
                return value;
            else
                return defaultValue;
        }
    }
}
