/*
 * Synchronises two outside sources into local tables. Instances listed through ServiceUtils are
 * upserted into BFV10_SERVER_LIST, matched on host, port and service name. Enterprise WeChat data
 * is pulled with an access token held in the accessToken field. GetAccess_token fills that token
 * first, then AutoGetQyWeixinUserinfo reads the department list. SaveBmInfo walks that list
 * recursively, giving each department a level-coded BMDM. After each top-level department's
 * subtree is saved, SaveUserInfo upserts the members of that department and its sub-departments
 * into the person, person-type and operator tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Configuration;
using BaseUtilsNew;
using BFLogFactory;
using Newtonsoft.Json;
using DataProvider;
using CyBfplatSdk;
using System.Security.Cryptography;
using System.Net.Http;

namespace lorlatro.AutoManager
{
    public partial class AutoServiceManager : ManagerBase
    {
        /// <summary>
        /// Returns false if listing, reading or writing fails, with rMsg holding the latest error
        /// message. A failure on one row is logged and the loop moves on to the remaining rows.
        /// </summary>
        private bool _AutoGetNacosServerInfo(ref string rMsg)
        {
            rMsg = string.Empty;
            bool rtn = true;
            try
            {
                List<BFV10_SERVER_LISTInfo> mlist = new List<BFV10_SERVER_LISTInfo>();
                List<string> strlist;
                // Fills strlist with the registered service names, and the loop below asks for
                // each name's instances.
                ServiceUtils.GetServiceList(2000, 1, out strlist);
                List<ServiceModel> SM;
                foreach (string ServiceName in strlist)
                {
                    ServiceUtils.GetInstanceList(ServiceName, out SM);
                    // A service with no instances adds no rows, so its existing table rows keep
                    // their old UPDATE_TIME.
                    if (SM == null || SM.Count <= 0)
                    {
                        continue;
                    }
                    foreach (ServiceModel ss in SM)
                    {
                        // GenerateTimestampId gives 17 timestamp digits plus 3 sequence digits.
                        // Remove(16, 1) drops the last millisecond digit, so 20240101120000123 +
                        // 007 becomes the 19-character 2024010112000012007.
                        mlist.Add(new BFV10_SERVER_LISTInfo
                        {
                            ID = GenerateTimestampId().Remove(16, 1),
                            IP = ss.host,
                            PORT = ss.port,
                            SERVICE_NAME = ServiceName,
                            UPDATE_TIME = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        });
                    }
                }
                BFV10_SERVER_LISTInfo info = null;
                DAO mDao = this.DataProvider.GetDao();
                foreach (BFV10_SERVER_LISTInfo minfo in mlist)
                {
                    try
                    {
                        // The host, port and service name together form the lookup key, so the
                        // same instance seen on a later run matches its earlier row.
                        info = (BFV10_SERVER_LISTInfo)mDao.SelectObject(new BFV10_SERVER_LISTInfo() { IP = minfo.IP, PORT = minfo.PORT, SERVICE_NAME = minfo.SERVICE_NAME });
                        if (info != null)
                        {
                            // Only UPDATE_TIME is written for an existing row, so it keeps its
                            // original ID.
                            mDao.Update(new BFV10_SERVER_LISTInfo { ID = info.ID, UPDATE_TIME = minfo.UPDATE_TIME });
                        }
                        else
                        {
                            mDao.Insert(minfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        rMsg = ex.Message;
                        rtn = false;
                        warningInfo.Error("BFV10更新BFV10_SERVER_LIST数据失败", ex);
                    }
                }
            }
            catch (Exception ex)
        {
                rMsg = ex.Message;
                rtn = false;
            warningInfo.Error("BFV10拉取服务信息", ex);
            }
            return rtn;
        }


        /// <summary>
        /// Shared by all callers through Interlocked, so concurrent calls within the same
        /// millisecond still get different suffixes.
        /// </summary>
        private static int timestampIdSequence;

        public static string GenerateTimestampId()
        {
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            // Keeps the counter modulo 1000, padded to three digits. The 1001st call ends in 001
            // again, so IDs made in one millisecond only differ for 1000 calls.
            string sequenceNumber = (System.Threading.Interlocked.Increment(ref timestampIdSequence) % 1000).ToString().PadLeft(3, '0');
            return timestamp + sequenceNumber;
        }


        /// <summary>
        /// 自动获取企业微信组织及人员信息
        /// </summary>
        /// <param name="rMsg">返回信息</param>
        /// <returns>成功与否</returns>
        public static bool S_AutoGetQyWeixinUserinfo(ref string rMsg)
        {
            try
            {
                // Each static call builds its own manager and runs the instance sync on it. Any
                // exception escaping that call is turned into a false result and rMsg.
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoGetQyWeixinUserinfo(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                ManagerBase.bfLog.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取企业微信接口凭证
        /// </summary>
        /// <returns></returns>
        public bool GetAccess_token()
        {
            string url = string.Empty;
            string tjson = string.Empty;
            //企业微信接口凭证获取URL
            string accessTokenurl = ConfigurationManager.AppSettings["accessTokenUrl"];
            string corpid = ConfigurationManager.AppSettings["corpid"];
            string corpsecret = ConfigurationManager.AppSettings["secret"];
            try
            {
                // corpid and secret come from app settings and are appended unencoded, so they
                // must already be URL-safe.
                url = accessTokenurl + "?corpid=" + corpid + "&corpsecret=" + corpsecret;
                tjson = WebRequest.HttpGet(url);
                ResponseReturn result = JsonConvert.DeserializeObject<ResponseReturn>(tjson);
                accessToken = result.access_token;

                // A reply that parses but has no access_token, such as an error body, is logged
                // with the raw JSON and treated as a failure.
                if (string.IsNullOrEmpty(accessToken))
                {
                    warningInfo.Error("获取企业微信access_token错误", new object[] { accessTokenurl, tjson });
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                warningInfo.Error("获取企业微信access_token错误", new object[] { accessTokenurl, tjson, ex });
                return false;
            }
        }


        public bool AutoGetQyWeixinUserinfo(ref string rMsg)
        {


            // Records whether the token was reused. Only a reused token may be dropped and fetched
            // again below.
            bool cachedToken = !string.IsNullOrEmpty(accessToken);
            if (!cachedToken)
            {
                if (!GetAccess_token())
                {
                    rMsg = "获取企业微信token失败";
                    return false;
                }
            }
            string url = "";
            string tjson = "";            
           
            //获取部门列表URL
            string departmentUrl = ConfigurationManager.AppSettings["departmentUrl"];
            try
            {
                //企业组织架构信息
                url = departmentUrl + "?access_token=" + accessToken;
                tjson = WebRequest.HttpGet(url);
                warningInfo.Error("获取企业微信组织信息数据", new object[] { tjson });
                ResponseReturn result = JsonConvert.DeserializeObject<ResponseReturn>(tjson);
                // errcode is compared as a string, so the JSON must carry it as "0" for the
                // department list to be saved.
                if (result.errcode == "0")
                {                   
                    // The parameter string packs the level count into its first digit and each
                    // level's code width into the following digits. For the default 522222 that
                    // means 5 levels, each 2 digits wide.
                    string bmfs = Get_XTCS("101");
                    if (string.IsNullOrEmpty(bmfs))
                    {
                        bmfs = "522222";
                    }
                    int levels= int.Parse(bmfs.Substring(0, 1));
                    // Starts the recursion at level 1 with the parent department ID 0 and an empty
                    // parent code.
                    SaveBmInfo("0","",1, levels, bmfs, result.department);                    
                }
                else if((result.errcode== "40014" || result.errcode== "42001") && cachedToken)//重新获取accesstoken
                {
                    // Clears the token and calls itself again. The retry then sees cachedToken as
                    // false, so a new token is fetched and it cannot retry a second time.
                    accessToken = "";
                    return AutoGetQyWeixinUserinfo(ref rMsg);
                }
                else
                {
                    rMsg = result.errmsg;
                    return false;
                }
               
                // True means the department pass finished. Member saves inside SaveUserInfo log
                // their own errors and do not change this result.
                return true;
            }
            catch (Exception ex)
            {
                warningInfo.Error("获取企业微信组织架构以及人员信息错误", new object[] { departmentUrl, tjson, ex });
                return false;
            }
        }
        

        /// <summary>
        /// 保存组织信息
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="parentBmdm"></param>
        /// <param name="level">递归深度</param>
        /// <param name="levels">层级总数</param>
        /// <param name="bmfs"></param>
        /// <param name="departments"></param>
        public void SaveBmInfo(string parentId,string parentBmdm,int level,int levels,string bmfs,List<Department> departments)
        {
            int max_bmdm = 0;
            // At level 1 the next free code comes from the largest whole BMDM among rows with BMJB
            // 1.
            string sql = @" SELECT MAX(BMDM) AS BMDM FROM BM WHERE BMJB=" + level;
            if (level == 1)
            {
                parentId = "0";
            }
            else
            {
                int lens = 0;
                // Adds up the widths of every ancestor level. With 522222 at level 3, lens is 2 +
                // 2 = 4.
                for (int i=1;i< level; i++)
                {
                    lens += Convert.ToInt16(bmfs.Substring(i, 1));
                }
                
                // Takes the largest level-local suffix among rows whose first lens characters
                // equal the parent code. With lens 4 the suffix starts at character 5. Quotes in
                // the parent code are doubled to keep the literal intact.
                sql = @"SELECT MAX(substr(BMDM," + (lens+1) + @")) AS BMDM   FROM BM WHERE BMJB = " + level + @" AND substr(BMDM,0," + lens +@")='" + (parentBmdm ?? "").Replace("'", "''") + "'";
            }
            var rs = departments.Where(p => p.parentid == parentId).ToList();
            if (rs != null)
            {
                // Negating the comparison sorts siblings by descending order value, so new codes
                // are assigned in that order.
                rs.Sort((Department a, Department b) => -a.order.CompareTo(b.order));
                //当前层最大编码
                DataTable dt3 = this.DataProvider.ExecuteTable(sql);               
                if (dt3.Rows.Count > 0 && !string.IsNullOrEmpty(dt3.Rows[0]["BMDM"].ToString()))
                {
                    // The suffix must parse as an integer, otherwise int.Parse throws out of the
                    // whole department pass.
                    max_bmdm = int.Parse(dt3.Rows[0]["BMDM"].ToString());
                }
                // Counts only new siblings. Updated departments keep their code and do not use up
                // a number.
                int bmdm = 1;
                DAO bDao = this.DataProvider.GetDao();
                foreach (var ss in rs)
                {
                    string _bmdm = "";
                    //查询是否有该部门信息
                    BMInfo BI = (BMInfo)bDao.SelectObject(new BMInfo { BMID_WECHAT = ss.id });
                    if (BI == null)
                    {
                        warningInfo.Info("企业组织信息新增", new object[] { ss });
                        BMInfo newBM = new BMInfo();
                        if (string.IsNullOrEmpty(newBM.DEPTID))
                        {
                            newBM.DEPTID = UpdateBHZT("BM");
                        }
                        // Example: parent 04, max suffix 03, width 2 gives 0404 for the first new
                        // child and 0405 for the next.
                        newBM.BMDM = parentBmdm + (max_bmdm + bmdm).ToString().PadLeft(int.Parse(bmfs.Substring(level, 1)), '0');//10101,010201
                        bmdm++;
                        newBM.BMID_WECHAT = ss.id;
                        newBM.DEPT_NAME = ss.name;
                        // Only departments at the deepest configured level are flagged as leaf
                        // nodes.
                        newBM.MJBZ = level == levels ? "1" : "0";//判断是否是末级
                        newBM.DEPT_TYPE = "0";
                        newBM.GLFS = "0";

                        string retMsg = "";
                        string levelMes = "";
                        // BMJB is taken from getpcode's retMsg output, not from level.
                        levelMes = getpcode(newBM.BMDM, bmfs, ref retMsg);
                        newBM.BMJB = retMsg;
                        bDao.Insert(newBM);
                        _bmdm = newBM.BMDM;
                    }
                    else
                    {
                        warningInfo.Info("企业组织信息更新名称", new object[] { ss });
                        
                        // An existing department keeps its stored BMDM and only gets its name
                        // refreshed. Its children are then coded under that stored BMDM.
                        _bmdm = BI.BMDM;
                        BMInfo updatebm = new BMInfo();
                        updatebm.DEPTID = BI.DEPTID;
                        updatebm.DEPT_NAME = ss.name;
                        bDao.Update(updatebm);
                    }

                    // Departments nested deeper than the configured level count are never visited.
                    if (level + 1 <= levels)
                    {
                        SaveBmInfo(ss.id, _bmdm, level + 1, levels, bmfs, departments);
                    }

                    // Runs after the subtree is saved, so members' main departments already have
                    // BM rows when their DEPTID is looked up.
                    if(level == 1)//保存用户未分配部门
                    {
                        SaveUserInfo(ss.id);
                    }
                }
            }
        }

        /// <summary>
        /// 保存企业微信部门(含下级部门)成员信息
        /// </summary>
        /// <param name="departmentId">企业微信部门ID</param>
        public void SaveUserInfo(string departmentId)
        {
            string url = string.Empty;
            string tjson = string.Empty;
            //获取部门成员URL
            string userListUrl = ConfigurationManager.AppSettings["userListUrl"];
            try
            {
                // fetch_child=1 asks for members of all sub-departments too, which is why only
                // top-level departments are passed here.
                url = userListUrl + "?access_token=" + accessToken + "&department_id=" + departmentId + "&fetch_child=1";
                tjson = WebRequest.HttpGet(url);
                UserResponseReturn result = JsonConvert.DeserializeObject<UserResponseReturn>(tjson);
                if (result.errcode != "0")
                {
                    warningInfo.Error("获取企业微信人员信息错误", new object[] { userListUrl, tjson });
                    return;
                }
                // The RYDM padding width is read from Get_XTCS for "12", falling back to 6 digits
                // when that value is empty.
                string rydmLength = Get_XTCS("12") + "";
                if (string.IsNullOrEmpty(rydmLength))
                {
                    rydmLength = "6";
                }
                DAO uDao = this.DataProvider.GetDao();
                foreach (UserInfo u in result.userlist)
                {
                    XTCZYModelInfo xtczy = (XTCZYModelInfo)uDao.SelectObject(new XTCZYModelInfo { LOGINNAME = u.userid });
                    BMInfo bm = (BMInfo)uDao.SelectObject(new BMInfo { BMID_WECHAT = u.main_department });
                    // The operator row found by WeChat user ID is the link to an existing person
                    // record. Without one, a new person is built.
                    RYXXInfo ryinfo = xtczy == null ? new RYXXInfo() : (RYXXInfo)uDao.SelectObject(new RYXXInfo { PERSON_ID = xtczy.PERSON_ID });
                    ryinfo.PERSON_NAME = u.name;
                    ryinfo.PYM = GetPYM(u.name);
                    // A WeChat status of "2" marks the person as 0 (left the company). Every other
                    // status gives 1 (still working).
                    ryinfo.STATUS = u.status == "2" ? "0" : "1"; //0.离职，1.在职
                    // A member whose main department has no BM row is saved with an empty DEPTID.
                    ryinfo.DEPTID = bm == null ? "" : bm.DEPTID;
                    ryinfo.SJHM = u.mobile;
                    ryinfo.EMAIL = u.email;
                    if (xtczy == null)
                    {
                        warningInfo.Info("企业微信人员信息新增", new object[] { u });
                        // New people get both a PERSON_ID and a zero-padded RYDM from numbering
                        // counters. An operator row is then inserted so the next run finds them by
                        // user ID.
                        ryinfo.PERSON_ID = UpdateBHZT("RYXX");
                        ryinfo.RYDM = UpdateBHZT("RYXX_RYDM").PadLeft(int.Parse(rydmLength), '0');
                        ryinfo.WORK_TYPE = "0";
                        ryinfo.DJR = "-1";
                        ryinfo.DJRMC = "自动导入";
                        ryinfo.DJSJ = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        uDao.Insert(ryinfo);
                        uDao.Insert(new RYXX_TYPEInfo { PERSON_ID = ryinfo.PERSON_ID, WORK_TYPE = "0" });
                        uDao.Insert(new XTCZYModelInfo { PERSON_ID = ryinfo.PERSON_ID, LOGINNAME = u.userid });
                    }
                    else
                    {
                        warningInfo.Info("企业微信人员信息更新", new object[] { u });
                        // Updates stamp the modifier fields rather than the registration fields,
                        // so the original registration details stay as they were.
                        ryinfo.XGR = "-1";
                        ryinfo.XGRMC = "自动导入";
                        ryinfo.XGRQ = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        uDao.Update(ryinfo);
                    }
                }
            }
            catch (Exception ex)
            {
                warningInfo.Error("获取企业微信人员信息错误", new object[] { userListUrl, tjson, ex });
            }
        }
    }
}
