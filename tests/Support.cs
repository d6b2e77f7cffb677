/*
 * Shared helpers for every test class: Db runs SQL on the MySQL test databases, Platform posts
 * data to and reads recorded calls from the local HTTP service, and Settings replaces the
 * process's configuration system so appSettings can be changed per test. All tests share these
 * databases, that service and the static settings, so parallel test runs are turned off for the
 * assembly.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Internal;
using System.Linq;
using System.Reflection;
using System.Data;
using System.Net;
using System.Text;
using DataProvider;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The database stand-in, read and written as the tests' own rows.</summary>
    public static class Db
    {
        public static string Connection(string database) =>
            "Server=127.0.0.1;Port=33061;Database=" + database + ";User ID=bf;Password=bf;CharSet=utf8mb4";

        /// <summary>
        /// Main serves every Exec, Query and Scalar call; ExecIn opens a new provider for its
        /// database on each call.
        /// </summary>
        private static readonly IDataProvider Main = new MySqlDataProvider(Connection("BFPUB10"));

        /// <summary>
        /// Calling the empty Settings.Load runs the Settings static constructor before any query,
        /// so the configuration system is replaced first.
        /// </summary>
        static Db() { Settings.Load(); }

        public static void Exec(params string[] sqls)
        {
            foreach (string sql in sqls) Main.ExecuteNonQuery(sql);
        }

        public static void ExecIn(string database, params string[] sqls)
        {
            var provider = new MySqlDataProvider(Connection(database));
            foreach (string sql in sqls) provider.ExecuteNonQuery(sql);
        }

        public static DataTable Query(string sql) => Main.ExecuteTable(sql);

        public static string Scalar(string sql)
        {
            DataTable dt = Query(sql);
            // A missing row gives null, while a SQL NULL in the first cell gives an empty string,
            // which is why some tests compare with "".
            return dt.Rows.Count == 0 ? null : dt.Rows[0][0].ToString();
        }

        public static void Clear(params string[] tables)
        {
            foreach (string table in tables) Exec("DELETE FROM " + table);
        }
    }

    /// <summary>The outside services stand-in: its data and the gateway calls it accepted.</summary>
    public static class Platform
    {
        private static string Url(string path) => "http://127.0.0.1:18080" + path;

        public static void SetData(JObject data)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                client.UploadString(Url("/_data"), data.ToString());
        }

        public static JArray Records()
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return JArray.Parse(client.DownloadString(Url("/_records")));
        }
    }

    /// <summary>The appSettings of Tests.dll.config, for the whole run. Mono's System.Web puts a configuration
    /// system of its own in place when its cache is first used, which doesn't see them: this one stands in front of it
    /// and answers appSettings; a test can change one for its own time.</summary>
    public sealed class Settings : IInternalConfigSystem
    {
        private static readonly NameValueCollection Values = new NameValueCollection();
        private readonly IInternalConfigSystem web;

        private Settings(IInternalConfigSystem web) { this.web = web; }

        static Settings()
        {
            // The file's appSettings are copied once, before the configuration system is replaced,
            // and Values is what every later read and Set works on.
            foreach (string name in ConfigurationManager.AppSettings.AllKeys) Values[name] = ConfigurationManager.AppSettings[name];
            // This has to come before the field is replaced, so that the system read from the
            // field is System.Web's and gets wrapped below.
            System.Web.HttpRuntime.Cache.Get("");
            // First throws if ConfigurationManager has no static field of that type.
            FieldInfo system = typeof(ConfigurationManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .First(f => f.FieldType == typeof(IInternalConfigSystem));
            system.SetValue(null, new Settings((IInternalConfigSystem)system.GetValue(null)));
        }

        public static void Load() { }

        public static IDisposable Set(string key, string value)
        {
            string old = Values[key];
            Values[key] = value;
            // The old value, null when the key was absent, is put back on dispose; nested Sets
            // must be disposed in reverse order to restore correctly.
            return new Restore(() => Values[key] = old);
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action action;
            public Restore(Action action) { this.action = action; }
            public void Dispose() => action();
        }

        /// <summary>
        /// Every other section and call is passed to the wrapped system.
        /// </summary>
        public object GetSection(string name) => name == "appSettings" ? Values : web.GetSection(name);

        public void RefreshConfig(string name) => web.RefreshConfig(name);

        public bool SupportsUserConfig => web.SupportsUserConfig;
    }
}
