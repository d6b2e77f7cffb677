/*
 * Checks that S_AutoGetNacosServerInfo copies the instances the registry reports into
 * BFV10_SERVER_LIST with one row per instance, refreshing existing rows on a later run, both for a
 * few registered instances and for a batch of 150.
 */
using System.Linq;
using System.Net;
using lorlatro.AutoManager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class NacosTests
    {
        [Fact]
        public void GetNacosServerInfo_ListsEveryInstanceOnceAndRefreshesItsUpdateTime()
        {
            Db.Clear("BFV10_SERVER_LIST");
            Platform.SetData(JObject.Parse("{nacos:{instances:[]}}"));
            // Each instance is registered by POST; its ip and port ride in the query string after
            // the service name.
            using (var client = new WebClient())
                foreach (string instance in new[] { "gateway&ip=10.0.0.1&port=9001", "gateway&ip=10.0.0.2&port=9001", "crm&ip=10.0.0.3&port=9101" })
                    client.UploadString("http://127.0.0.1:18080/nacos/v1/ns/instance?serviceName=" + instance, "");
            string msg = "";

            Assert.True(AutoServiceManager.S_AutoGetNacosServerInfo(ref msg), msg);
            // Backdating every row lets the second run prove it refreshes UPDATE_TIME, while the
            // three-row result shows it adds no duplicates.
            Db.Exec("UPDATE BFV10_SERVER_LIST SET UPDATE_TIME = TO_DATE('2020-01-01', 'YYYY-MM-DD')");
            Assert.True(AutoServiceManager.S_AutoGetNacosServerInfo(ref msg), msg);

            Assert.Equal("crm:10.0.0.3:9101,gateway:10.0.0.1:9001,gateway:10.0.0.2:9001",
                Db.Scalar("SELECT GROUP_CONCAT(SERVICE_NAME || ':' || IP || ':' || PORT ORDER BY SERVICE_NAME, IP SEPARATOR ',') FROM BFV10_SERVER_LIST"));
            Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM BFV10_SERVER_LIST WHERE UPDATE_TIME < SYSDATE - INTERVAL 1 DAY"));
        }

        [Fact]
        public void GetNacosServerInfo_StoresEachOfManyInstancesCollectedAtOnce()
        {
            Db.Clear("BFV10_SERVER_LIST");
            // The 150 instances share one service name and port and differ only in the last IP
            // octet, 1 to 150.
            Platform.SetData(new JObject { ["nacos"] = new JObject { ["instances"] = new JArray(Enumerable.Range(1, 150)
                .Select(i => new JObject { ["serviceName"] = "pos", ["ip"] = "10.1.0." + i, ["port"] = 9000 })) } });
            string msg = "";

            Assert.True(AutoServiceManager.S_AutoGetNacosServerInfo(ref msg), msg);

            Assert.Equal("150", Db.Scalar("SELECT COUNT(1) FROM BFV10_SERVER_LIST"));
        }
    }
}
