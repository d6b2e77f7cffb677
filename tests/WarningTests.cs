/*
 * Exercises the check and warning jobs of AutoServiceManager. Reset fills B2C_DHD in BFPUB10 and
 * BFCOMPANY2, registers them as data sources 1 and 2, and adds one message channel and two
 * recipient items; Check adds the single definition XMID 1, whose first query is given per test
 * and whose second is always Orders on source 2. Comparison jobs write BFDATACHECK, message jobs
 * write BFV10_WARNING_LOG, and the send tests start from pending log rows and read the gateway
 * calls.
 */
using lorlatro.AutoManager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class WarningTests
    {
        /// <summary>
        /// Groups orders by channel into GROUPNAME, order count DDSL and amount total XSJE.
        /// </summary>
        private const string Orders = "SELECT CHANNEL_CODE GROUPNAME, COUNT(1) DDSL, SUM(XSJE) XSJE FROM B2C_DHD GROUP BY CHANNEL_CODE";

        /// <summary>Orders in the main database and in BFCOMPANY2, differing in one amount when differ.</summary>
        private static void Reset(bool differ)
        {
            Db.Clear("B2C_DHD", "BFDATASOURCEDEF", "BFCHECKDEF", "BFCHECKDEFITEM", "MESSAGECHANNEL", "BFDATACHECK", "BFV10_WARNING_LOG", "BFV10_WARNING_DEF", "XTCZY");
            // clerk exists only in BFCOMPANY2, so it can reach a log only through the recipient
            // SQL run on source 2.
            Db.ExecIn("BFCOMPANY2", "DELETE FROM B2C_DHD", "DELETE FROM XTCZY", "INSERT INTO XTCZY (PERSON_ID, LOGINNAME) VALUES (1, 'clerk')");
            // WX totals 100 + 50 = 150 in BFPUB10, and 100 + 55 = 155 in BFCOMPANY2 when differ is
            // set; TB is 70 in both.
            foreach (string database in new[] { "BFPUB10", "BFCOMPANY2" })
                Db.ExecIn(database, "INSERT INTO B2C_DHD (JLBH, XSJE, CHANNEL_CODE) VALUES (1, 100, 'WX')", "INSERT INTO B2C_DHD (JLBH, XSJE, CHANNEL_CODE) VALUES (3, 70, 'TB')",
                    "INSERT INTO B2C_DHD (JLBH, XSJE, CHANNEL_CODE) VALUES (2, " + (database == "BFPUB10" || !differ ? "50" : "55") + ", 'WX')");
            // admin's item carries a SQL returning login names from source 2, while boss's item
            // has none.
            Db.Exec("INSERT INTO BFDATASOURCEDEF VALUES (1, '" + Db.Connection("BFPUB10") + "', 0)", "INSERT INTO BFDATASOURCEDEF VALUES (2, '" + Db.Connection("BFCOMPANY2") + "', 0)",
                "INSERT INTO MESSAGECHANNEL VALUES (1, 3, 'wx')",
                "INSERT INTO BFCHECKDEFITEM VALUES (1, 1, 'admin', 1, 'T1', 'SELECT LOGINNAME FROM XTCZY', 2)",
                "INSERT INTO BFCHECKDEFITEM VALUES (1, 2, 'boss', 1, 'T1', NULL, NULL)");
        }

        /// <summary>
        /// sqlA and due are pasted into the SQL as they are, so quotes inside sqlA must be doubled
        /// and due is an expression such as SYSDATE; lx 1 picks the comparison template, any other
        /// value the per-row one.
        /// </summary>
        private static void Check(int lx, string sqlA, string due = "NULL", string zxlx = "0", string maxTimes = "1", string jgsj = "1") =>
            Db.Exec("INSERT INTO BFCHECKDEF (XMID, XMMC, XXMB, CONA, SQLA, CONB, SQLB, CONC, STATUS, LX, ZXLX, JGSJ, LAST_EXEC_TIME, MAX_EXEC_TIMES) VALUES "
                + "(1, 'orders', '" + (lx == 1 ? "[XMMC] [GROUPNAME] [NAME]: [DATAA]/[DATAB]" : "order [JLBH] of [XSJE]") + "', 1, '" + sqlA + "', 2, '" + Orders + "', 1, 1, "
                + lx + ", " + zxlx + ", " + jgsj + ", " + due + ", " + maxTimes + ")");

        private static string Logs() =>
            Db.Scalar("SELECT GROUP_CONCAT(SENDUSERS || ':' || LOG_CONTENT || ':' || NVL(CHANNELID, 0) ORDER BY SENDUSERS, LOG_CONTENT SEPARATOR ',') FROM BFV10_WARNING_LOG");

        private delegate bool Job(ref string msg);

        private static void Run(Job job)
        {
            string msg = "";
            Assert.True(job(ref msg), msg);
        }

        [Fact]
        public void AutoCheck_RecordsEachComparisonAndLogsAMismatchForEachRecipient()
        {
            Reset(true);
            Check(1, Orders);

            Run(AutoServiceManager.S_AutoCheck);

            // Only XSJE for WX differs, 150.00 against 155.00, so it alone has status 0 and shows
            // both values; the other three rows match.
            Assert.Equal("DDSL:TB:1:1,DDSL:WX:2:1,XSJE:TB:70.00:1,XSJE:WX:150.00/155.00:0",
                Db.Scalar("SELECT GROUP_CONCAT(NAME || ':' || GROUPNAME || ':' || DATAA || DECODE(STATUS, 1, '', '/' || DATAB) || ':' || STATUS ORDER BY NAME, GROUPNAME SEPARATOR ',') FROM BFDATACHECK"));
            // The template fills to 'orders WX XSJE: 150.00/155.00' for admin and boss; clerk is
            // absent and no channel is stored.
            Assert.Equal("admin:orders WX XSJE: 150.00/155.00:0,boss:orders WX XSJE: 150.00/155.00:0", Logs());
            Assert.NotNull(Db.Scalar("SELECT LAST_EXEC_TIME FROM BFCHECKDEF"));
        }

        [Fact]
        public void AutoCheck_WhenTheSourcesAgreeRecordsStatusOneAndLogsNothing()
        {
            Reset(false);
            Check(1, Orders);

            Run(AutoServiceManager.S_AutoCheck);

            Assert.Equal("4", Db.Scalar("SELECT COUNT(1) FROM BFDATACHECK WHERE STATUS = 1"));
            Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM BFV10_WARNING_LOG"));
        }

        [Fact]
        public void AutoCheckNew_LogsAMismatchForFixedRecipientsAndThoseItsSqlReturns()
        {
            Reset(true);
            Check(1, Orders);

            Run(AutoServiceManager.S_AutoCheckNew);

            Assert.Equal("1", Db.Scalar("SELECT COUNT(1) FROM BFDATACHECK WHERE STATUS = 0"));
            // Unlike S_AutoCheck, this job also adds clerk from admin's recipient SQL and stores
            // channel 1.
            Assert.Equal("admin:orders WX XSJE: 150.00/155.00:1,boss:orders WX XSJE: 150.00/155.00:1,clerk:orders WX XSJE: 150.00/155.00:1", Logs());
        }

        [Fact]
        public void AutoCheckAndWarningMessage_LeaveADefinitionRunWithinItsInterval()
        {
            foreach (int lx in new[] { 1, 0 })
            {
                Reset(true);
                // The last run was ten minutes ago with JGSJ 3600, so neither job may write
                // anything.
                Check(lx, Orders, "SYSDATE - INTERVAL 10 MINUTE", jgsj: "3600");

                // A conditional needs one type for both branches, and method groups have none, so
                // one side is cast to Job.
                Run(lx == 1 ? (Job)AutoServiceManager.S_AutoCheck : AutoServiceManager.S_WarningMessage);

                Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM BFDATACHECK"));
                Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM BFV10_WARNING_LOG"));
            }
        }

        [Fact]
        public void WarningMessage_FillsTheTemplateForEachRowAndRecipient()
        {
            Reset(false);
            Check(0, "SELECT JLBH, XSJE FROM B2C_DHD WHERE XSJE >= 70");

            Run(AutoServiceManager.S_WarningMessage);

            // Orders 1 (100) and 3 (70) pass XSJE >= 70, giving two rows each for admin and boss,
            // with no clerk and no channel.
            Assert.Equal("admin:order 1 of 100.00:0,admin:order 3 of 70.00:0,boss:order 1 of 100.00:0,boss:order 3 of 70.00:0", Logs());
        }

        [Fact]
        public void WarningMessageNew_LogsEachRowForItsRecipientsUpToMaxExecTimes()
        {
            Reset(false);
            // The doubled quotes become single ones inside Check's INSERT, leaving ':LASTEXECTIME'
            // quoted in the stored SQL.
            Check(0, "SELECT JLBH, XSJE FROM B2C_DHD WHERE XSJE >= 70 AND SYSDATE >= TO_DATE('':LASTEXECTIME'', ''YYYY-MM-DD HH24:MI:SS'')", maxTimes: "2");

            for (int i = 0; i < 3; i++)
            {
                Run(AutoServiceManager.S_WarningMessageNew);
                // Clearing LAST_EXEC_TIME makes every pass due again by time, so the total below
                // shows MAX_EXEC_TIMES 2 stopping the third pass.
                Db.Exec("UPDATE BFCHECKDEF SET LAST_EXEC_TIME = NULL");
            }

            // Two rows times three recipients gives 6 logs per run, so 12 means two runs logged; 6
            // distinct MD5 values cover 2 contents and 3 recipients.
            Assert.Equal("12", Db.Scalar("SELECT COUNT(1) FROM BFV10_WARNING_LOG"));
            Assert.Equal("6", Db.Scalar("SELECT COUNT(DISTINCT LOG_CONTENT_MD5) FROM BFV10_WARNING_LOG WHERE CHANNELID = 1 AND TEMPLATEID = 'T1'"));
            Assert.Equal("admin,boss,clerk", Db.Scalar("SELECT GROUP_CONCAT(DISTINCT SENDUSERS ORDER BY SENDUSERS SEPARATOR ',') FROM BFV10_WARNING_LOG WHERE LOG_CONTENT = 'order 3 of 70.00'"));
        }

        [Fact]
        public void WarningMessageNew_ReadsOnlyTheRowsAfterAnAfternoonLastRun()
        {
            Reset(false);
            // Order 1 is dated 14:00 and order 3 16:00 on the previous day, and order 2 has no
            // DHRQ.
            Db.Exec("UPDATE B2C_DHD SET DHRQ = CAST(CURDATE() AS DATETIME) - INTERVAL 10 HOUR WHERE JLBH = 1",
                "UPDATE B2C_DHD SET DHRQ = CAST(CURDATE() AS DATETIME) - INTERVAL 8 HOUR WHERE JLBH = 3");
            // The last run is 15:00 that day, so only order 3 is later; the hour must reach the
            // HH24 format as 15, since 03 would let order 1 in.
            Check(0, "SELECT JLBH, XSJE FROM B2C_DHD WHERE DHRQ > TO_DATE('':LASTEXECTIME'', ''YYYY-MM-DD HH24:MI:SS'')", "CAST(CURDATE() AS DATETIME) - INTERVAL 9 HOUR");

            Run(AutoServiceManager.S_WarningMessageNew);

            Assert.Equal("order 3 of 70.00", Db.Scalar("SELECT GROUP_CONCAT(DISTINCT LOG_CONTENT) FROM BFV10_WARNING_LOG"));
        }

        [Fact]
        public void WarningMessageNew_KeepsTheRecipientsFoundBeforeAFailingRecipientQuery()
        {
            Reset(false);
            Check(0, "SELECT JLBH, XSJE FROM B2C_DHD WHERE XSJE >= 70");
            // A further recipient item whose SQL fails; the other recipients must still get their
            // logs and the run must still be stamped.
            Db.Exec("INSERT INTO BFCHECKDEFITEM VALUES (1, 1, NULL, 1, 'T1', 'SELECT LOGINNAME FROM NO_SUCH_TABLE', 2)");

            Run(AutoServiceManager.S_WarningMessageNew);

            Assert.Equal("admin,boss,clerk", Db.Scalar("SELECT GROUP_CONCAT(DISTINCT SENDUSERS ORDER BY SENDUSERS SEPARATOR ',') FROM BFV10_WARNING_LOG WHERE LOG_CONTENT = 'order 3 of 70.00'"));
            Assert.Equal("1", Db.Scalar("SELECT COUNT(1) FROM BFCHECKDEF WHERE LAST_EXEC_TIME IS NOT NULL"));
        }

        [Fact]
        public void WarningMessageAndNew_FailWithTheMessageOfAFailingSourceQuery()
        {
            foreach (Job job in new Job[] { AutoServiceManager.S_WarningMessage, AutoServiceManager.S_WarningMessageNew })
            {
                Reset(false);
                Check(0, "SELECT JLBH FROM NO_SUCH_TABLE");
                string msg = "";

                Assert.False(job(ref msg));

                Assert.NotEmpty(msg);
                // A failed source query leaves LAST_EXEC_TIME NULL, which Scalar returns as an
                // empty string.
                Assert.Equal("", Db.Scalar("SELECT LAST_EXEC_TIME FROM BFCHECKDEF"));
            }
        }

        [Fact]
        public void WarningMessageNew_LeavesADefinitionThatIsNotDue()
        {
            // Neither case may log: a last run just now with MAX_EXEC_TIMES 4, and one ten minutes
            // ago with MAX_EXEC_TIMES 2.
            foreach (string[] notDue in new[] { new[] { "SYSDATE", "4" }, new[] { "SYSDATE - INTERVAL 10 MINUTE", "2" } })
            {
                Reset(false);
                Check(0, "SELECT JLBH, XSJE FROM B2C_DHD", notDue[0], notDue[1]);

                Run(AutoServiceManager.S_WarningMessageNew);

                Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM BFV10_WARNING_LOG"));
            }
        }

        private static void PendingLogs()
        {
            Reset(false);
            Check(0, Orders);
            // Rows 1 and 2 are the same message for admin with one MD5, row 3 another for boss;
            // all start at STATUS '0' on channel 1.
            foreach (string row in new[] { "'1', 'admin', 'stock low', 'md5-a'", "'2', 'admin', 'stock low', 'md5-a'", "'3', 'boss', 'order late', 'md5-b'" })
                Db.Exec("INSERT INTO BFV10_WARNING_LOG (LOGID, SENDUSERS, LOG_CONTENT, LOG_CONTENT_MD5, ID, SYSID, STATUS, CHANNELID, TEMPLATEID, DJSJ) VALUES ("
                    + row + ", 1, 0, '0', 1, 'T1', SYSDATE)");
            Platform.SetData(JObject.Parse("{bfplat:{apps:{autosvr:'autosvr-secret'}}}"));
        }

        [Fact]
        public void SendBfv10WarningLogMessage_SendsEachMessageOnceThroughTheGateway()
        {
            PendingLogs();

            Run(AutoServiceManager.S_AutoSendBfv10WarningLogMessage);

            // md5-a is sent once: its first row ends at 1 and the duplicate at 2, md5-b ends at 1,
            // and two calls in all reach the gateway.
            Assert.Equal("md5-a:1,md5-a:2,md5-b:1", Db.Scalar("SELECT GROUP_CONCAT(LOG_CONTENT_MD5 || ':' || STATUS ORDER BY LOG_CONTENT_MD5, STATUS SEPARATOR ',') FROM BFV10_WARNING_LOG"));
            JArray sent = Platform.Records();
            Assert.All(sent, call => Assert.Equal("BFPLAT.B2COUT.MESSAGE.SEND", (string)call["op"]));
            Assert.Equal(2, sent.Count);
            Assert.Contains(sent, call => (string)call["body"]["data"]["content"] == "stock low" && (string)call["body"]["data"]["type"] == "3");
        }

        [Fact]
        public void SendBfv10WarningLogMessage_RefusedOrUnreachableGatewayLeavesMinusOne()
        {
            PendingLogs();

            using (Settings.Set("bfplatAppSecret", "wrong-secret"))
                Run(AutoServiceManager.S_AutoSendBfv10WarningLogMessage);

            // A refused call leaves -1 and the gateway's reply in REMARK on every row and is not
            // recorded as a call.
            Assert.Equal("-1:verifycode error", Db.Scalar("SELECT DISTINCT STATUS || ':' || REMARK FROM BFV10_WARNING_LOG"));
            Assert.Empty(Platform.Records());

            PendingLogs();

            // With a server URL nothing listens on, every row again ends at -1.
            using (Settings.Set("bfplatServerUrl", "http://127.0.0.1:1/bfplat"))
                Run(AutoServiceManager.S_AutoSendBfv10WarningLogMessage);

            Assert.Equal("-1", Db.Scalar("SELECT DISTINCT STATUS FROM BFV10_WARNING_LOG"));
        }

        [Fact]
        public void MsmqSendWarningMessage_SendsEachDueDefinitionAndSetsItsLastExecTime()
        {
            Reset(false);
            // Definition 1 has never run, 2 is stamped a month ahead, and 3 ran ten minutes ago
            // with interval 3600; only 1 is sent.
            Db.Exec("INSERT INTO BFV10_WARNING_DEF VALUES (1, 7, 'stock', 'stock below minimum', 1, 60, NULL)",
                "INSERT INTO BFV10_WARNING_DEF VALUES (2, 7, 'later', 'not yet', 1, 60, ADD_MONTHS(SYSDATE, 1))",
                "INSERT INTO BFV10_WARNING_DEF VALUES (3, 7, 'hourly', 'sent 10 minutes ago', 1, 3600, SYSDATE - INTERVAL 10 MINUTE)");
            Platform.SetData(JObject.Parse("{bfplat:{apps:{autosvr:'autosvr-secret'}}}"));

            Run(AutoServiceManager.S_AutoMsmqSendWarningMessage);

            JToken call = Assert.Single(Platform.Records());
            Assert.Equal("BFPLAT.DINGDING.MESSAGE.SEND", (string)call["op"]);
            Assert.Equal("7|stock|stock below minimum", (string)call["body"]["data"]["sysid"] + "|" + call["body"]["data"]["title"] + "|" + call["body"]["data"]["message"]);
            Assert.Equal("1", Db.Scalar("SELECT COUNT(1) FROM BFV10_WARNING_DEF WHERE ID = 1 AND LAST_EXEC_TIME IS NOT NULL"));
        }
    }
}
