/*
 * Checks that S_AutoXTCZYJY sets STATUS 0 on persons whose leave date LZRQ has passed, both with
 * the normal connection settings and with an empty ConnectionString and the database named by the
 * SERVER setting.
 */
using lorlatro.AutoManager;
using Xunit;

namespace Tests
{
    public class OperatorTests
    {
        [Fact]
        public void AutoXTCZYJY_SetsOperatorsPastTheirLeaveDateToStatusZero()
        {
            Db.Clear("RYXX", "XTCZY");
            // Person 1 left in 2020 and has an operator, person 2 leaves in 2099, and person 3
            // left in 2020 without an XTCZY row; only person 1 should drop to status 0.
            Db.Exec("INSERT INTO RYXX (PERSON_ID, PERSON_NAME, STATUS, LZRQ) VALUES (1, 'left', 1, TO_DATE('2020-01-01', 'YYYY-MM-DD'))",
                "INSERT INTO RYXX (PERSON_ID, PERSON_NAME, STATUS, LZRQ) VALUES (2, 'staying', 1, TO_DATE('2099-01-01', 'YYYY-MM-DD'))",
                "INSERT INTO RYXX (PERSON_ID, PERSON_NAME, STATUS, LZRQ) VALUES (3, 'no operator', 1, TO_DATE('2020-01-01', 'YYYY-MM-DD'))",
                "INSERT INTO XTCZY (PERSON_ID, LOGINNAME) VALUES (1, 'left')",
                "INSERT INTO XTCZY (PERSON_ID, LOGINNAME) VALUES (2, 'staying')");
            string msg = "";

            Assert.True(AutoServiceManager.S_AutoXTCZYJY(ref msg), msg);

            Assert.Equal("0", Db.Scalar("SELECT STATUS FROM RYXX WHERE PERSON_ID = 1"));
            Assert.Equal("1", Db.Scalar("SELECT STATUS FROM RYXX WHERE PERSON_ID = 2"));
            Assert.Equal("1", Db.Scalar("SELECT STATUS FROM RYXX WHERE PERSON_ID = 3"));
        }

        [Fact]
        public void AutoXTCZYJY_WithAnEmptyConnectionStringReachesTheServerSetting()
        {
            Db.Clear("RYXX", "XTCZY");
            Db.Exec("INSERT INTO RYXX (PERSON_ID, PERSON_NAME, STATUS, LZRQ) VALUES (1, 'left', 1, TO_DATE('2020-01-01', 'YYYY-MM-DD'))",
                "INSERT INTO XTCZY (PERSON_ID, LOGINNAME) VALUES (1, 'left')");
            string msg = "";

            // Both settings are restored on dispose, inner one first; SERVER lists host, port and
            // database separated by commas, the same database Db uses.
            using (Settings.Set("ConnectionString", ""))
            using (Settings.Set("SERVER", "127.0.0.1,33061,BFPUB10"))
                Assert.True(AutoServiceManager.S_AutoXTCZYJY(ref msg), msg);

            Assert.Equal("0", Db.Scalar("SELECT STATUS FROM RYXX WHERE PERSON_ID = 1"));
        }
    }
}
