/*
 * Checks the two WeChat Work import jobs against the corporations the HTTP service serves:
 * S_AutoGetWeChatDepartmentList fills WECHAT_BM, and S_AutoGetQyWeixinUserinfo fills BM, RYXX,
 * RYXX_TYPE and XTCZY. Each test clears tables and seeds one BFCONFIG row with Reset, posts corps
 * with Source and runs a job through Run, twice where a second run must update rather than add.
 * Expected codes grow by level: two digits at the root, then three more per level.
 */
using lorlatro.AutoManager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class WeChatTests
    {
        /// <summary>
        /// Values are spliced unescaped; departments and users are raw JSON items, and an empty
        /// string gives an empty list.
        /// </summary>
        private static JObject Corp(string corpid, string secret, string departments, string users) =>
            JObject.Parse("{corpid:'" + corpid + "',secret:'" + secret + "',departments:[" + departments + "],users:[" + users + "]}");

        private static void Source(params JObject[] corps) =>
            Platform.SetData(new JObject { ["wechat"] = new JObject { ["corps"] = new JArray(corps) } });

        /// <summary>
        /// HQ (1) holds Finance (2) and IT (3), IT holds Desk (5), and East (4) is a second root;
        /// Finance comes before IT in the list though its order is 2.
        /// </summary>
        private const string Departments = "{id:'1',name:'HQ',parentid:'0',order:'1'},{id:'2',name:'Finance',parentid:'1',order:'2'},"
            + "{id:'3',name:'IT',parentid:'1',order:'1'},{id:'4',name:'East',parentid:'0',order:'1'},{id:'5',name:'Desk',parentid:'3',order:'1'}";

        private static string Member(string userid, string mobile, string department, string name = null) =>
            "{userid:'" + userid + "',name:'" + (name ?? userid) + "',mobile:'" + mobile + "',status:'1',main_department:'" + department + "',department:['" + department + "']}";

        private static void Reset(string codingJlbh)
        {
            Db.Clear("WECHAT_BM", "BM", "RYXX", "RYXX_TYPE", "XTCZY", "BFCONFIG", "FDDEF", "B2C_TABLE_EXT", "B2C_TABLE_EXTITEM");
            Db.Exec("INSERT INTO BFCONFIG (JLBH, LIBID, CUR_VAL) VALUES (" + codingJlbh + ", 30, '3233')");
        }

        private static string Run(bool qyWeixin, bool expected = true)
        {
            string msg = "";
            bool result = qyWeixin ? AutoServiceManager.S_AutoGetQyWeixinUserinfo(ref msg) : AutoServiceManager.S_AutoGetWeChatDepartmentList(ref msg);
            // Comparing with expected lets failure tests expect false while msg still explains a
            // mismatch.
            Assert.True(expected == result, msg);
            return msg;
        }

        [Fact]
        public void WeChatDepartmentList_CodesEachLevelAfterTheHighestCodeThereAndAddsADepartmentOnce()
        {
            Reset("115");
            // Level 1 already has 01 for WeChat department 1 and level 2 already has 01005, so new
            // codes continue after those.
            Db.Exec("INSERT INTO WECHAT_BM (DEPTID, BMDM, BMJB, WECHATID, WECHATNAME) VALUES (1000, '01', 1, 1, 'HQ')",
                "INSERT INTO WECHAT_BM (DEPTID, BMDM, BMJB, WECHATID, WECHATNAME) VALUES (1001, '01005', 2, 99, 'Old')");
            Source(Corp("hq-corp", "hq-secret", Departments, ""));

            Run(false);
            Source(Corp("hq-corp", "hq-secret", Departments, ""));
            Run(false);

            // Two seeded rows plus four new departments; the second run adds nothing.
            Assert.Equal("6", Db.Scalar("SELECT COUNT(1) FROM WECHAT_BM"));
            Assert.Equal("01", Db.Scalar("SELECT BMDM FROM WECHAT_BM WHERE WECHATID = 1"));
            Assert.Equal("02|1|0", Db.Scalar("SELECT BMDM || '|' || BMJB || '|' || MJBZ FROM WECHAT_BM WHERE WECHATID = 4"));
            // Finance and IT take 01006 and 01007 after 01005, East takes 02 after 01, and Desk
            // becomes IT's first child 01007001 at level 3 with MJBZ 1.
            Assert.Equal("01006|2|0", Db.Scalar("SELECT BMDM || '|' || BMJB || '|' || MJBZ FROM WECHAT_BM WHERE WECHATID = 2"));
            Assert.Equal("01007|2|0", Db.Scalar("SELECT BMDM || '|' || BMJB || '|' || MJBZ FROM WECHAT_BM WHERE WECHATID = 3"));
            Assert.Equal("01007001|3|1", Db.Scalar("SELECT BMDM || '|' || BMJB || '|' || MJBZ FROM WECHAT_BM WHERE WECHATID = 5"));
        }

        [Fact]
        public void WeChatDepartmentList_WithoutHeadquartersCredentialsReadsEachStoreWithItsOwn()
        {
            Reset("115");
            // Store 7 has CORPID and SECRET values through the extension tables; store 8 has none.
            Db.Exec("INSERT INTO FDDEF (FDBH, FDMC) VALUES (7, 'with credentials')", "INSERT INTO FDDEF (FDBH, FDMC) VALUES (8, 'without')",
                "INSERT INTO B2C_TABLE_EXT (FIELDID, TBLNAME, FIELDCODE) VALUES (1, 'FDDEF', 'CORPID')",
                "INSERT INTO B2C_TABLE_EXT (FIELDID, TBLNAME, FIELDCODE) VALUES (2, 'FDDEF', 'SECRET')",
                "INSERT INTO B2C_TABLE_EXTITEM (JLBH, FIELDID, FIELDVALUE) VALUES (7, 1, 'store-corp')",
                "INSERT INTO B2C_TABLE_EXTITEM (JLBH, FIELDID, FIELDVALUE) VALUES (7, 2, 'store-secret')");
            Source(Corp("hq-corp", "hq-secret", Departments, ""), Corp("store-corp", "store-secret", "{id:'10',name:'Store',parentid:'0',order:'1'}", ""));

            // With no headquarters corpid, only store 7's corporation is read, giving one row with
            // WECHATID 10 tied to FDBH 7.
            using (Settings.Set("corpid", ""))
                Run(false);

            Assert.Equal("10|7", Db.Scalar("SELECT WECHATID || '|' || FDBH FROM WECHAT_BM"));
            Assert.Equal("1", Db.Scalar("SELECT COUNT(1) FROM WECHAT_BM"));
        }

        [Fact]
        public void WeChatDepartmentList_WithAWrongHeadquartersSecretFailsAndWritesNothing()
        {
            Reset("115");
            Source(Corp("hq-corp", "another-secret", Departments, ""));

            Assert.Equal("获取企业微信token失败", Run(false, false));

            Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM WECHAT_BM"));
        }

        [Fact]
        public void QyWeixinUserinfo_SavesDepartmentsAndMembersOnceAndUpdatesThemOnTheNextRun()
        {
            Reset("101");
            // zhang belongs to Finance (2) and li to Desk (5); the second source renames Finance
            // and changes zhang's mobile.
            Source(Corp("hq-corp", "hq-secret", Departments, Member("zhang", "111", "2", "张三") + "," + Member("li", "222", "5")));

            Run(true);
            Source(Corp("hq-corp", "hq-secret", Departments.Replace("Finance", "Accounts"), Member("zhang", "333", "2", "张三") + "," + Member("li", "222", "5")));
            Run(true);

            Assert.Equal("5", Db.Scalar("SELECT COUNT(1) FROM BM"));
            // Here HQ is 01, Finance 01001 and Desk 01002001 under IT's 01002, and the rename
            // updates Finance's row in place.
            Assert.Equal("01001|Accounts", Db.Scalar("SELECT BMDM || '|' || DEPT_NAME FROM BM WHERE BMID_WECHAT = 2"));
            Assert.Equal("01002001", Db.Scalar("SELECT BMDM FROM BM WHERE BMID_WECHAT = 5"));
            Assert.Equal("2", Db.Scalar("SELECT COUNT(1) FROM RYXX"));
            // zhang ends with mobile 333 from the second run, status 1 and PYM ZS.
            Assert.Equal("333|1|ZS", Db.Scalar("SELECT R.SJHM || '|' || R.STATUS || '|' || R.PYM FROM RYXX R, XTCZY X, BM B WHERE R.PERSON_ID = X.PERSON_ID AND X.LOGINNAME = 'zhang' AND R.DEPTID = B.DEPTID AND B.BMID_WECHAT = 2"));
            Assert.Equal("1", Db.Scalar("SELECT COUNT(1) FROM XTCZY X, RYXX_TYPE T, BM B, RYXX R WHERE X.LOGINNAME = 'li' AND T.PERSON_ID = X.PERSON_ID AND R.PERSON_ID = X.PERSON_ID AND R.DEPTID = B.DEPTID AND B.BMID_WECHAT = 5"));
        }

        [Fact]
        public void QyWeixinUserinfo_WithAWrongSecretFailsAndWritesNothing()
        {
            Reset("101");
            Source(Corp("hq-corp", "another-secret", Departments, Member("zhang", "111", "2")));

            // A wrong secret fails with the token message and leaves BM and RYXX empty.
            Assert.Equal("获取企业微信token失败", Run(true, false));

            Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM BM"));
            Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM RYXX"));
        }
    }
}
