/*
 * Seeds two company databases with the same channels and orders, plus one extra order in
 * BFCOMPANY2, and lists both companies in LOGIN_COMPANY with their connection strings. It then
 * runs S_AutoSHDDHZR twice, with a new order added in between, and checks the BI_SHDDHZR rows for
 * yesterday.
 */
using lorlatro.AutoManager;
using Xunit;

namespace Tests
{
    public class DeliveryTests
    {
        [Fact]
        public void SHDDHZR_SummarisesYesterdaysOrdersPerCompanyAndChannelOnce()
        {
            Db.Clear("LOGIN_COMPANY", "LOGIN_USER", "APPLIST", "BI_SHDDHZR");
            foreach (string database in new[] { "BFPUB10", "BFCOMPANY2" })
                Db.ExecIn(database, "DELETE FROM CHANNEL", "DELETE FROM B2C_DHD",
                    "INSERT INTO CHANNEL VALUES ('WX', 'WeChat')", "INSERT INTO CHANNEL VALUES ('TB', 'Taobao')", "INSERT INTO CHANNEL VALUES ('JD', 'JD')",
                    "INSERT INTO B2C_DHD VALUES (1, SYSDATE - INTERVAL 1 DAY, 100, 0, 0, 'WX')", "INSERT INTO B2C_DHD VALUES (2, SYSDATE - INTERVAL 1 DAY, 50, 0, 3, 'WX')",
                    "INSERT INTO B2C_DHD VALUES (3, SYSDATE - INTERVAL 1 DAY, 70, 0, 4, 'TB')", "INSERT INTO B2C_DHD VALUES (4, SYSDATE, 900, 0, 4, 'TB')",
                    "INSERT INTO B2C_DHD VALUES (5, SYSDATE - INTERVAL 1 DAY, 30, 1, 4, 'TB')");
            // This status 8 order makes C2's WX total 155 and raises its fourth count to 2,
            // against C1's 1.
            Db.ExecIn("BFCOMPANY2", "INSERT INTO B2C_DHD VALUES (6, SYSDATE - INTERVAL 1 DAY, 5, 0, 8, 'WX')");
            Db.Exec("INSERT INTO LOGIN_COMPANY VALUES ('C1', 0, '" + Db.Connection("BFPUB10") + "')", "INSERT INTO LOGIN_COMPANY VALUES ('C2', 0, '" + Db.Connection("BFCOMPANY2") + "')",
                "INSERT INTO LOGIN_USER VALUES (1, 'C1')", "INSERT INTO LOGIN_USER VALUES (2, 'C2')", "INSERT INTO APPLIST VALUES (1, 1, 'k1')", "INSERT INTO APPLIST VALUES (2, 1, 'k2')");
            string msg = "";

            Assert.True(AutoServiceManager.S_AutoSHDDHZR(ref msg), msg);
            // A second run must leave yesterday's summary as the first run wrote it: C2's TB stays
            // 70 over 1 order despite this row.
            Db.ExecIn("BFCOMPANY2", "INSERT INTO B2C_DHD VALUES (7, SYSDATE - INTERVAL 1 DAY, 1, 0, 0, 'TB')");
            Assert.True(AutoServiceManager.S_AutoSHDDHZR(ref msg), msg);

            // Order 4 is today's and order 5 has 1 as its fourth value, so neither counts. That
            // leaves TB with order 3 alone (70), and WX with orders 1 and 2 (150).
            Assert.Equal("C1:TB:70:1:0:0:1,C1:WX:150:2:1:1:0,C2:TB:70:1:0:0:1,C2:WX:155:3:2:1:0",
                Db.Scalar("SELECT GROUP_CONCAT(COMPANY_CODE || ':' || CHANNEL_CODE || ':' || ROUND(XSJE) || ':' || DDSL || ':' || WFHSL || ':' || YFHSL || ':' || YSHSL "
                    + "ORDER BY COMPANY_CODE, CHANNEL_CODE SEPARATOR ',') FROM BI_SHDDHZR WHERE RQ = TRUNC(SYSDATE - INTERVAL 1 DAY)"));
        }
    }
}
