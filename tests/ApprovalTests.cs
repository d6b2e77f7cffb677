/*
 * Builds one approval flow for document type 100 in the database, gives the fake platform its app
 * secret, and runs AutoServiceManager.S_AutoProcessSPLCService once per test. Flow clears every
 * table it fills before seeding, so no test sees another's rows, and each test adds or changes
 * rows after Flow and before the run. The pending item is document 5001 waiting at step 11 with
 * STATUS 0. Results are read back through Item, which prints a ZS_DJSPITEM row as
 * ID:SPR:SPJG:NEXTID:STATUS:RESULT, and through the gateway calls that Platform.Records returns.
 */
using lorlatro.AutoManager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>A flow of document type 100: application (10), an API check (11, LCLX 7), approval (12), end (13).</summary>
    public class ApprovalTests
    {
        private static void Flow(string secret, string branches, string apiResultStep)
        {
            Db.Clear("SYSTEMINFO", "BFSYS_APPS", "PROCMSGDEF", "ZS_SPLCDY", "ZS_SPLCBZ", "ZS_SPLCTJ", "ZS_GWDY", "ZS_DJSPITEM", "DJZT", "CLZT", "ZS_RYXX");
            // Step 11 has APISYSTEM 3, and SYSTEMINFO ID 3 connects to BFCOMPANY2, so its
            // APIDATASQL reads this row and the first test expects je as 88.00.
            Db.ExecIn("BFCOMPANY2", "DELETE FROM B2C_DHD", "INSERT INTO B2C_DHD (JLBH, XSJE) VALUES (5001, 88)");
            Db.Exec("INSERT INTO SYSTEMINFO (ID, MC, VAL, DB_TYPE, CONN_STR) VALUES (3, 'bf', UNHEX('" + new BaseUtilsNew.Security().EncryptStr("bf")
                    + "'), 0, 'Server=127.0.0.1;Port=33061;Database=BFCOMPANY2;CharSet=utf8mb4')",
                "INSERT INTO BFSYS_APPS (SYSID, APPNAME, APPURL, APPKEY, APPSECRET) VALUES (421, 'SPLCBFPLAT', 'http://127.0.0.1:18080/bfplat', 'splc', '" + secret + "')",
                "INSERT INTO PROCMSGDEF VALUES (100, 'order')", "INSERT INTO ZS_SPLCDY VALUES (1, 100, 1)",
                "INSERT INTO ZS_GWDY VALUES (1, 'clerk')", "INSERT INTO ZS_GWDY VALUES (2, 'manager')",
                "INSERT INTO ZS_SPLCBZ (ID, JLBH, MSGID, LCLX, SPGWID) VALUES (10, 1, 100, 0, 1)",
                "INSERT INTO ZS_SPLCBZ (ID, JLBH, MSGID, LCLX, SPGWID, APINAME, APIDATA, BJ_APIRESULT, APISYSTEM, APIDATASQL) VALUES (11, 1, 100, 7, 1, "
                    + "'BFPLAT.ERP.ORDER.CHECK', '{\"jlbh\":\"[JLBH]\",\"je\":\"[JE]\"}', " + (apiResultStep == null ? 0 : 1) + ", 3, 'SELECT JLBH, XSJE JE FROM B2C_DHD WHERE JLBH=:JLBH')",
                "INSERT INTO ZS_SPLCBZ (ID, JLBH, MSGID, LCLX, SPGWID) VALUES (12, 1, 100, 0, 2)", "INSERT INTO ZS_SPLCBZ (ID, JLBH, MSGID, LCLX, SPGWID) VALUES (13, 1, 100, 4, 0)",
                "INSERT INTO ZS_DJSPITEM (JLBH, ID, DM, SBID, SEQUE, SPGWID, SPR, SPSJ, SPJG, NEXTID, WCBJ, MSGID, STATUS) VALUES (5001, 10, '0', 0, 1, 1, 7, SYSDATE, 1, 11, 1, 100, 0)");
            // Each pair is pasted straight into the VALUES list, so it must be two comma-separated
            // SQL values.
            foreach (string branch in branches.Split(';'))
                Db.Exec("INSERT INTO ZS_SPLCTJ (ID, JGID, TJZT) VALUES (11, " + branch + ")");
            if (apiResultStep != null)
                Db.Exec("INSERT INTO ZS_DJSPITEM (JLBH, ID, DM, SBID, SEQUE, SPGWID, NEXTID, WCBJ, MSGID, RESULT) VALUES (5001, 10, '0', 0, 0, 1, 10, 1, 100, '" + apiResultStep + "')");
            Platform.SetData(JObject.Parse("{bfplat:{apps:{splc:'splc-secret'}}}"));
        }

        private static void Run()
        {
            string msg = "";
            Assert.True(AutoServiceManager.S_AutoProcessSPLCService(ref msg), msg);
        }

        /// <summary>
        /// NVL prints a null SPR, NEXTID or STATUS as 0. When no row has that SEQUE the scalar is
        /// null, which the third and last tests assert for SEQUE 2.
        /// </summary>
        private static string Item(int seque) =>
            Db.Scalar("SELECT ID || ':' || NVL(SPR, 0) || ':' || SPJG || ':' || NVL(NEXTID, 0) || ':' || NVL(STATUS, 0) || ':' || RESULT FROM ZS_DJSPITEM WHERE SEQUE = " + seque);

        /// <summary>
        /// APIDATA's [JLBH] and [JE] are filled from APIDATASQL. Only the branch to 12 has TJZT 1,
        /// so the new SEQUE 2 item points at step 12. DJZT then shows 5001 padded to eight digits
        /// and group 2, the SPGWID of step 12.
        /// </summary>
        [Fact]
        public void ProcessSPLCService_PostsTheDataOfAnotherSystemAndApprovesASinglePassingBranch()
        {
            Flow("splc-secret", "12, 1;13, 0", null);

            Run();

            JToken call = Assert.Single(Platform.Records());
            Assert.Equal("BFPLAT.ERP.ORDER.CHECK:5001:88.00", (string)call["op"] + ":" + call["body"]["data"]["jlbh"] + ":" + call["body"]["data"]["je"]);
            Assert.Equal("10:7:1:11:1:\"accepted BFPLAT.ERP.ORDER.CHECK #1\"", Item(1));
            Assert.Equal("11:-1:-1:12:0:", Item(2));
            Assert.Equal("00005001:2", Db.Scalar("SELECT DISPLAY_JLBH || ':' || CZYGRPID FROM DJZT WHERE MSGID = 100 AND JLBH = 5001"));
            Assert.Equal("-1", Db.Scalar("SELECT PERSON_ID FROM CLZT WHERE MSGID = 100 AND JLBH = 5001"));
        }

        /// <summary>
        /// The old branch now needs 5001 = 0, so it finds no rows. The added branch to 12 finds the
        /// item row, so that branch alone is taken.
        /// </summary>
        [Fact]
        public void ProcessSPLCService_DropsABranchWhoseConditionFindsNoRowsAndApprovesTheOther()
        {
            Flow("splc-secret", "13, 1", null);
            Db.Exec("UPDATE ZS_SPLCTJ SET TJSQL = 'SELECT 1 FROM DUAL WHERE :JLBH = 0'",
                "INSERT INTO ZS_SPLCTJ (ID, JGID, TJZT, TJSQL) VALUES (11, 12, 1, 'select jlbh from zs_djspitem where jlbh = :jlbh')");

            Run();

            Assert.Equal("11:-1:-1:12:0:", Item(2));
        }

        /// <summary>
        /// With two branches passing, no step is chosen: no SEQUE 2 item and no DJZT row. Because
        /// BJ_APIRESULT is 1, the posted data is the earlier RESULT, not APIDATA.
        /// </summary>
        [Fact]
        public void ProcessSPLCService_LeavesSeveralPassingBranchesToAPersonAndPostsAnEarlierResult()
        {
            Flow("splc-secret", "12, 1;13, 1", "{\"checked\":\"earlier\"}");

            Run();

            Assert.Equal("earlier", (string)Assert.Single(Platform.Records())["body"]["data"]["checked"]);
            Assert.StartsWith("10:7:1:11:2:", Item(1));
            Assert.Null(Item(2));
            Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM DJZT"));
        }

        /// <summary>
        /// Step 21 copies step 11 but names system 9, which SYSTEMINFO lacks. Document 5002, a day
        /// older, keeps STATUS 0 while 5001 still completes as in the first test.
        /// </summary>
        [Fact]
        public void ProcessSPLCService_SkipsAnEarlierStepOfAnUndefinedSystemAndProcessesTheNext()
        {
            Flow("splc-secret", "12, 1;13, 0", null);
            Db.Exec("INSERT INTO ZS_SPLCBZ (ID, JLBH, MSGID, LCLX, SPGWID, APINAME, APIDATA, BJ_APIRESULT, APISYSTEM, APIDATASQL) "
                    + "SELECT 21, JLBH, MSGID, LCLX, SPGWID, APINAME, APIDATA, BJ_APIRESULT, 9, APIDATASQL FROM ZS_SPLCBZ WHERE ID = 11",
                "INSERT INTO ZS_DJSPITEM (JLBH, ID, DM, SBID, SEQUE, SPGWID, SPR, SPSJ, SPJG, NEXTID, WCBJ, MSGID, STATUS) VALUES (5002, 10, '0', 0, 5, 1, 7, SYSDATE - INTERVAL 1 DAY, 1, 21, 1, 100, 0)");

            Run();

            Assert.Equal("0", Db.Scalar("SELECT STATUS FROM ZS_DJSPITEM WHERE JLBH = 5002"));
            Assert.Equal("10:7:1:11:1:\"accepted BFPLAT.ERP.ORDER.CHECK #1\"", Item(1));
        }

        /// <summary>
        /// The data query fails, so the run returns false with the database error in msg, and item
        /// 5001 keeps STATUS 0.
        /// </summary>
        [Fact]
        public void ProcessSPLCService_FailsWithTheMessageOfAFailingDataQuery()
        {
            Flow("splc-secret", "12, 1", null);
            Db.Exec("UPDATE ZS_SPLCBZ SET APIDATASQL = 'SELECT JLBH FROM NO_SUCH_TABLE WHERE JLBH=:JLBH' WHERE ID = 11");
            string msg = "";

            Assert.False(AutoServiceManager.S_AutoProcessSPLCService(ref msg));

            Assert.Contains("no_such_table", msg, System.StringComparison.OrdinalIgnoreCase);
            Assert.Equal("0", Db.Scalar("SELECT STATUS FROM ZS_DJSPITEM WHERE JLBH = 5001"));
        }

        /// <summary>
        /// The gateway rejects the secret: item 1 gets STATUS 3 with the gateway's text as RESULT,
        /// and no next item is made.
        /// </summary>
        [Fact]
        public void ProcessSPLCService_RefusedByTheGatewaySetsStatusThreeWithItsMessage()
        {
            Flow("wrong-secret", "12, 1", null);

            Run();

            Assert.Equal("10:7:1:11:3:verifycode error", Item(1));
            Assert.Null(Item(2));
        }
    }
}
