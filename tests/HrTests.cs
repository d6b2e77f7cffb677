/*
 * Runs the HR import jobs of AutoServiceManager against the test database: each test seeds tables,
 * posts an hr payload of departments and staff with Platform.SetData, runs the job and reads rows
 * back with Db.Scalar. Jobs run twice where a second run must update rows in place rather than add
 * them, and the store-rights test also checks the gateway calls the service recorded.
 */
using System.Linq;
using lorlatro.AutoManager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class HrTests
    {
        /// <summary>
        /// Each argument is pasted between square brackets as raw JSON items, so an empty string
        /// gives an empty list.
        /// </summary>
        private static void Source(string cmplist, string stafflist) =>
            Platform.SetData(JObject.Parse("{hr:{cmplist:[" + cmplist + "],stafflist:[" + stafflist + "]}}"));

        /// <summary>
        /// Values are spliced in unescaped, so a login must not contain an apostrophe; deptcode
        /// 10001 ties every staff member to the BM row the user test seeds.
        /// </summary>
        private static string Staff(string login, string status, string mobile) =>
            "{logincode:'" + login + "',idno:'" + login + "-id',name:'" + login + "',status:'" + status + "',deptcode:'10001',mobile:'" + mobile
            + "',entrytime:'2020-03-01',leavedate:'2099-12-31'}";

        private static void Reset()
        {
            Db.Clear("BM", "RYXX", "RYXX_TYPE", "XTCZY", "XTCZY_DZ", "BFCONFIG");
            Db.Exec("INSERT INTO BFCONFIG (JLBH, LIBID, CUR_VAL) VALUES (101, 30, '3233')", "INSERT INTO BFCONFIG (JLBH, LIBID, CUR_VAL) VALUES (12, 30, '8')");
        }

        [Fact]
        public void BMList_InsertsNewCodesAndUpdatesACodeAlreadyThere()
        {
            Reset();
            // An existing department with code 10 lets the test tell an update of that row, which
            // keeps DEPTID 700, from an insert.
            Db.Exec("INSERT INTO BM (DEPTID, BMDM, DEPT_NAME, BMJB) VALUES (700, '10', 'Old name', 1)");
            Source("{code:'10',name:'East',level:'1',flag:'0'},{code:'10001',name:'Finance',level:'2',flag:'1'}", "");
            string msg = "";

            Assert.True(AutoServiceManager.S_AutoGetBMList_ZALVEVO(ref msg), msg);

            Assert.Equal("2", Db.Scalar("SELECT COUNT(1) FROM BM"));
            Assert.Equal("East|1|0", Db.Scalar("SELECT DEPT_NAME || '|' || BMJB || '|' || MJBZ FROM BM WHERE DEPTID = 700"));
            Assert.Equal("Finance|2|1|0|0", Db.Scalar("SELECT DEPT_NAME || '|' || BMJB || '|' || MJBZ || '|' || DEPT_TYPE || '|' || GLFS FROM BM WHERE BMDM = '10001'"));
            Assert.NotEqual("700", Db.Scalar("SELECT DEPTID FROM BM WHERE BMDM = '10001'"));
        }

        [Fact]
        public void UserList_AddsStaffOnceAndUpdatesThemOnTheNextRunWithTheStatusMapped()
        {
            Reset();
            // BMDM 10001 matches the staff deptcode, so wang is expected at DEPTID 701; BFCONFIG
            // row 14 holds the initial password text.
            Db.Exec("INSERT INTO BM (DEPTID, BMDM, DEPT_NAME, BMJB) VALUES (701, '10001', 'Finance', 2)",
                "INSERT INTO BFCONFIG (JLBH, LIBID, CUR_VAL) VALUES (14, 30, 'init')");
            string msg = "";
            Source("", Staff("wang", "1", "111") + "," + Staff("zhao", "2", "222"));
            Assert.True(AutoServiceManager.S_AutoGetUserList_ZALVEVO(ref msg), msg);
            Source("", Staff("wang", "2", "333") + "," + Staff("zhao", "2", "222"));
            Assert.True(AutoServiceManager.S_AutoGetUserList_ZALVEVO(ref msg), msg);

            // Counts of 2 after two runs show the second run found the existing staff instead of
            // adding them.
            Assert.Equal("2", Db.Scalar("SELECT COUNT(1) FROM RYXX"));
            Assert.Equal("2", Db.Scalar("SELECT COUNT(1) FROM RYXX_TYPE"));
            Assert.Equal("2", Db.Scalar("SELECT COUNT(1) FROM XTCZY_DZ WHERE CHANNEL_CODE = '7'"));
            // For wang: mobile 333 and status 2 from the second run, with status 2 stored as 0,
            // department 701 and an eight-character RYDM.
            Assert.Equal("333|0|701|8", Db.Scalar("SELECT R.SJHM || '|' || R.STATUS || '|' || R.DEPTID || '|' || LENGTH(R.RYDM) FROM RYXX R, XTCZY X WHERE R.PERSON_ID = X.PERSON_ID AND X.LOGINNAME = 'wang'"));
            Assert.Equal("0", Db.Scalar("SELECT R.STATUS FROM RYXX R, XTCZY X WHERE R.PERSON_ID = X.PERSON_ID AND X.LOGINNAME = 'zhao'"));
            // zhao never changes, so his password must still be 'init' padded with spaces to 12
            // characters and passed through EncryptStr.
            Assert.Equal(new BaseUtilsNew.Security().EncryptStr("init".PadRight(12, ' ')), Db.Scalar("SELECT LOGIN_PASSWORD FROM XTCZY WHERE LOGINNAME = 'zhao'"));
        }

        [Fact]
        public void SaveCzyFdqx_GivesNewStoresToPersonsWithoutStoreRightsAndMarksThemSyncedOnceCrmAccepts()
        {
            Db.Clear("RYXX", "BM", "FDDEF", "CZYGROUP_FDQX", "BFSYS_APPS");
            Db.Exec("INSERT INTO FDDEF (FDBH, ADDBJ) VALUES (1, 1)", "INSERT INTO FDDEF (FDBH, ADDBJ) VALUES (2, 2)", "INSERT INTO FDDEF (FDBH, ADDBJ) VALUES (3, 1)",
                "INSERT INTO BM (DEPTID, BMDM, FDBH) VALUES (50, '09', 1)", "INSERT INTO BM (DEPTID, BMDM, FDBH) VALUES (51, '09001', 0)",
                "INSERT INTO RYXX (PERSON_ID, DEPTID) VALUES (7, 51)", "INSERT INTO RYXX (PERSON_ID, DEPTID) VALUES (8, NULL)");
            Platform.SetData(JObject.Parse("{bfplat:{apps:{crm:'crm-secret'}}}"));
            string msg = "";

            // With no BFSYS_APPS row, and then with a wrong secret, the job still succeeds but
            // calls nothing and leaves ADDBJ as 1,2,1.
            Assert.True(AutoServiceManager.S_AutoSaveCzyFdqx(ref msg), msg);
            Assert.Empty(Platform.Records());
            Assert.Equal("1,2,1", Db.Scalar("SELECT GROUP_CONCAT(ADDBJ ORDER BY FDBH SEPARATOR ',') FROM FDDEF"));
            Db.Exec("INSERT INTO BFSYS_APPS (SYSID, APPNAME, APPURL, APPKEY, APPSECRET) VALUES (301, 'CRM接口服务', 'http://127.0.0.1:18080/bfplat', 'crm', 'wrong-secret')");
            Assert.True(AutoServiceManager.S_AutoSaveCzyFdqx(ref msg), msg);
            Assert.Equal("1,2,1", Db.Scalar("SELECT GROUP_CONCAT(ADDBJ ORDER BY FDBH SEPARATOR ',') FROM FDDEF"));
            Db.Exec("UPDATE BFSYS_APPS SET APPSECRET = 'crm-secret'");
            Assert.True(AutoServiceManager.S_AutoSaveCzyFdqx(ref msg), msg);

            // Once the secret matches, only person 8, who has no department, gets rights, to
            // stores 1 and 3 (the two with ADDBJ 1) under ID 100000008, and every store ends at
            // ADDBJ 2.
            Assert.Equal("100000008:1,100000008:3", Db.Scalar("SELECT GROUP_CONCAT(ID || ':' || FDBH ORDER BY FDBH SEPARATOR ',') FROM CZYGROUP_FDQX"));
            Assert.Equal("2,2,2", Db.Scalar("SELECT GROUP_CONCAT(ADDBJ ORDER BY FDBH SEPARATOR ',') FROM FDDEF"));
            JArray calls = Platform.Records();
            // Assert.All passes on an empty array, so the next line is what requires the two
            // calls.
            Assert.All(calls, call => Assert.Equal("BFPLAT.CRM.UPDATEPERSONQX", (string)call["op"]));
            Assert.Equal("8|1,8|3", string.Join(",", calls.Select(call => (string)call["body"]["data"]["PERSON_ID"] + "|" + (string)call["body"]["data"]["FDBH"])));
        }
    }
}
