/*
 * Drives the department and user imports against a fake 4A platform. Reset clears the import
 * tables and adds three SYSID 610 app rows: the token address, which holds the client id and
 * secret, and the department and user list addresses. Source sets what the platform serves, with a
 * page size of 2, so three entries come back over two pages. Each test then calls S_AutoGetBmList
 * or S_AutoGetUserList and reads IMP_BM or IMP_RYXX.
 */
using lorlatro.AutoManager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class FourATests
    {
        /// <summary>
        /// attrs.DepartmentName repeats the name, so a test can check that ATTRS is rewritten along
        /// with NAME.
        /// </summary>
        private static string Department(string num, string name) =>
            "{depNum:'" + num + "',parentNum:'D01',parentNums:'0,D01',name:'" + name + "',status:'1',sort:'1',attrs:{DepartmentName:'" + name + "'}}";

        private static string User(string id) =>
            "{principalId:'" + id + "',password:'p',deptNums:['D02'],status:'1',sort:'1',attributes:{deptNums:'D02',phone:'1',realName:'" + id + "'}}";

        /// <summary>
        /// The platform accepts only the given secret; the stored one is '4a-secret' unless a test
        /// changes it.
        /// </summary>
        private static void Source(string secret, string departments, string users) =>
            Platform.SetData(JObject.Parse("{fourA:{clientId:'4a',clientSecret:'" + secret + "',pageSize:2,departments:[" + departments + "],users:[" + users + "]}}"));

        private static void Reset()
        {
            Db.Clear("IMP_BM", "IMP_RYXX", "BFSYS_APPS");
            Db.Exec("INSERT INTO BFSYS_APPS (SYSID, APPNAME, APPURL, APPKEY, APPSECRET) VALUES (610, '4A平台token地址', 'http://127.0.0.1:18080/4a/token', '4a', '4a-secret')",
                "INSERT INTO BFSYS_APPS (SYSID, APPNAME, APPURL, APPKEY) VALUES (610, '4A平台获取部门地址', 'http://127.0.0.1:18080/4a/departments', 'true')",
                "INSERT INTO BFSYS_APPS (SYSID, APPNAME, APPURL, APPKEY) VALUES (610, '4A平台获取用户地址', 'http://127.0.0.1:18080/4a/users', 'true')");
        }

        /// <summary>
        /// The second run renames D03. The expected result is still three rows, with D03 updated in
        /// NAME and ATTRS and CLBJ at 0, so a changed department is not added again.
        /// </summary>
        [Fact]
        public void BmList_SavesEveryPageAndUpdatesAChangedDepartmentOnTheNextRun()
        {
            Reset();
            string msg = "";
            Source("4a-secret", Department("D01", "Group") + "," + Department("D02", "Buying") + "," + Department("D03", "Stores"), "");
            Assert.True(AutoServiceManager.S_AutoGetBmList(ref msg), msg);
            Source("4a-secret", Department("D01", "Group") + "," + Department("D02", "Buying") + "," + Department("D03", "Shops"), "");
            Assert.True(AutoServiceManager.S_AutoGetBmList(ref msg), msg);

            Assert.Equal("D01,D02,D03", Db.Scalar("SELECT GROUP_CONCAT(DEPNUM ORDER BY DEPNUM SEPARATOR ',') FROM IMP_BM"));
            Assert.Equal("Shops|0", Db.Scalar("SELECT NAME || '|' || CLBJ FROM IMP_BM WHERE DEPNUM = 'D03'"));
            Assert.Equal("Shops", (string)JObject.Parse(Db.Scalar("SELECT ATTRS FROM IMP_BM WHERE DEPNUM = 'D03'"))["DepartmentName"]);
        }

        [Fact]
        public void UserList_SavesEveryPage()
        {
            Reset();
            string msg = "";
            Source("4a-secret", "", User("u1") + "," + User("u2") + "," + User("u3"));

            Assert.True(AutoServiceManager.S_AutoGetUserList(ref msg), msg);

            Assert.Equal("u1:D02,u2:D02,u3:D02", Db.Scalar("SELECT GROUP_CONCAT(USER_NAME || ':' || DEPTNUM ORDER BY PRINCIPALID SEPARATOR ',') FROM IMP_RYXX"));
        }

        /// <summary>
        /// The secret contains + and &amp;. If it were sent unencoded in a form body, these would
        /// arrive as a space and a field separator, the secrets would not match, and the run would
        /// fail.
        /// </summary>
        [Fact]
        public void BmList_SendsAClientSecretWithFormCharactersIntact()
        {
            Reset();
            Db.Exec("UPDATE BFSYS_APPS SET APPSECRET = '4a+secret&x=1' WHERE APPNAME = '4A平台token地址'");
            string msg = "";
            Source("4a+secret&x=1", Department("D01", "Group"), "");

            Assert.True(AutoServiceManager.S_AutoGetBmList(ref msg), msg);

            Assert.Equal("D01", Db.Scalar("SELECT DEPNUM FROM IMP_BM"));
        }

        /// <summary>
        /// The stored and served secrets differ, so the token step fails; the run returns false and
        /// IMP_BM stays empty.
        /// </summary>
        [Fact]
        public void BmList_WithWrongClientCredentialsFailsAndWritesNothing()
        {
            Reset();
            string msg = "";
            Source("another-secret", Department("D01", "Group"), "");

            Assert.False(AutoServiceManager.S_AutoGetBmList(ref msg));

            Assert.Equal("0", Db.Scalar("SELECT COUNT(1) FROM IMP_BM"));
        }
    }
}
