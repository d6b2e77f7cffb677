using System.Configuration;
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

        private static readonly IDataProvider Main = new MySqlDataProvider(Connection("BFPUB10"));

        public static void Exec(params string[] sqls)
        {
            foreach (string sql in sqls) Main.ExecuteNonQuery(sql);
        }

        public static DataTable Query(string sql) => Main.ExecuteTable(sql);

        public static string Scalar(string sql)
        {
            DataTable dt = Query(sql);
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
}
