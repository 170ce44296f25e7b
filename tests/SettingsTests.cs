/*
 * Checks how ESClientConfigureManager builds its settings from the ESDatabase connection string.
 * The first test checks the values loaded for the tests' own config. For other host and port
 * lists, the config file is rewritten and a fresh copy of the library is loaded in a collectible
 * AssemblyLoadContext. Its static Uris property is then read by reflection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Runtime.Loader;
using CsvCount_ES;
using Elasticsearch.Net;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsComeFromTheConnectionString()
        {
            Assert.Equal(new[] { new Uri("http://localhost:19235") }, ESClientConfigureManager.Uris);
            Assert.Equal("items", ESClientConfigureManager.DefaultIndex);
            // The timeout is read through the IConnectionConfigurationValues interface, where
            // NEST's connection settings expose it.
            Assert.Equal(TimeSpan.FromMilliseconds(5000), ((IConnectionConfigurationValues)ESClientConfigureManager.ConnectSetting).RequestTimeout);
        }

        [Fact]
        public void HostsAndPortsArePaired()
        {
            // Equal counts pair by position, a single port serves every host, a single host takes
            // every port, and a host with a scheme keeps it while others get http.
            Assert.Equal(new[] { new Uri("http://a:1"), new Uri("http://b:2") }, UrisFor("a|b", "1|2"));
            Assert.Equal(new[] { new Uri("http://a:9"), new Uri("http://b:9") }, UrisFor("a|b", "9"));
            Assert.Equal(new[] { new Uri("http://a:1"), new Uri("http://a:2") }, UrisFor("a", "1|2"));
            Assert.Equal(new[] { new Uri("https://a:1") }, UrisFor("https://a", "1"));
            // A connection string ending in ';'.
            Assert.Equal(new[] { new Uri("http://a:1") }, UrisFor("a", "1;"));
            // Three hosts against two ports are refused. The exception from the static constructor
            // arrives as a TypeInitializationException inside the TargetInvocationException of the
            // reflective read, hence the two InnerException steps.
            var error = Assert.Throws<TargetInvocationException>(() => UrisFor("a|b|c", "1|2"));
            Assert.Equal("The elasticsearch config pool setting is error.", error.InnerException.InnerException.Message);
        }

        /// <summary>
        /// The settings are read once, in a static constructor: a fresh copy of the library, loaded
        /// after the connection string is changed, reads the new one.
        /// </summary>
        private static List<Uri> UrisFor(string hosts, string ports)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var setting = config.ConnectionStrings.ConnectionStrings["ESDatabase"];
            var original = setting.ConnectionString;
            // Save writes the executable's config file, and RefreshSection drops the cached
            // section so the new copy of the library reads the changed string.
            setting.ConnectionString = string.Format("host={0};port={1}", hosts, ports);
            config.Save();
            ConfigurationManager.RefreshSection("connectionStrings");
            var context = new AssemblyLoadContext("settings", true);
            try
            {
                var type = context.LoadFromAssemblyPath(typeof(ESClientConfigureManager).Assembly.Location).GetType(typeof(ESClientConfigureManager).FullName);
                return (List<Uri>)type.GetProperty("Uris").GetValue(null);
            }
            finally
            {
                // Unloads the copy and writes the original string back even when the load or read
                // throws, so the other tests keep their connection settings.
                context.Unload();
                setting.ConnectionString = original;
                config.Save();
                ConfigurationManager.RefreshSection("connectionStrings");
            }
        }
    }
}
