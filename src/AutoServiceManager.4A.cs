/*
 * Pulls department and user lists from the 4A platform and upserts them into the IMP_BM and
 * IMP_RYXX tables. Each sync gets an access token from Get4AAccessToken and reads the endpoint URL
 * and key from the app-settings row with SYSID "610" and a given APPNAME. It posts the key as
 * withRootDepartment with a Bearer header and deserializes the JSON reply into the nested response
 * classes. A reply with code "1000" goes to a save method that inserts or updates one row per item
 * by primary key. While the reply says it is paged and has a next page, the save method posts
 * again with the taskId and the next page number and calls itself on the result; failures are
 * logged through warningInfo and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DataProvider;
using lorlatro.AutoManager;
using Newtonsoft.Json.Converters;
using CacheLibrary;
using BaseUtilsNew;
using System.Web;
using System.Data.Odbc;

namespace lorlatro.AutoManager
{
    public partial class AutoServiceManager : ManagerBase
    {
        private byte[] Keys = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        private string accessToken = string.Empty;
        /// <summary>
        /// Log writer for both progress and error entries of the 4A sync; even successful replies
        /// are written through its Error method.
        /// </summary>
        private BFLogFactory.LogWriter warningInfo = new BFLogFactory.LogWriter("BFV10WARN");

        public AutoServiceManager()
        {
        }

        #region 获取bm数据

        /// <summary>
        /// 同步4A部门数据
        /// </summary>
        public bool AutoGetBmList(ref string rMsg)
        {
            // Returns true only when the first page and every following page come back with code
            // "1000" and are saved.
            string ititUrlok = string.Empty;
            string Url_4AQueryDepartment = string.Empty;
            string authKey = string.Empty;
            // Declared outside the try so the catch block can log whatever raw reply arrived
            // before a failure.
            string result = string.Empty;
            try
            {
                // An empty token ends the sync with false and leaves rMsg as the caller passed it.
                string accessToken = Get4AAccessToken();
                if (!string.IsNullOrEmpty(accessToken))
                {
                    BFSYS_APPSInfo bFSYS_APPSInfo = new BFSYS_APPSInfo();
                    bFSYS_APPSInfo.SYSID = "610";
                    bFSYS_APPSInfo.APPNAME = "4A平台获取部门地址";
                    // The first matching row supplies the department query URL and APPKEY; if no
                    // row matches, both stay empty and the post below still goes out with them.
                    DataTable dt = GetBfsysAppSInfoList(bFSYS_APPSInfo);
                    if (dt!=null && dt.Rows.Count>0)
                    {
                        Url_4AQueryDepartment = dt.Rows[0]["APPURL"].ToString();
                        authKey = dt.Rows[0]["APPKEY"].ToString();
                    }

                    // The APPKEY value is sent as withRootDepartment and is also passed on as
                    // appId, so every later page request sends it again.
                    var dicParameter = new
                    {
                        withRootDepartment = authKey
                    };
                    result = HttpPost(Url_4AQueryDepartment, dicParameter, "Bearer " + accessToken);
                    // A body that is not valid JSON throws here, and a null result throws on
                    // sp.code below; either way the catch logs it and returns false.
                    BMResponse_4A sp = JsonConvert.DeserializeObject<BMResponse_4A>(result);
                    warningInfo.Error("获取4A平台组织数据", sp);
                    // Only code "1000" counts as success; any other code copies the platform's msg
                    // into rMsg, which is the only path that sets rMsg.
                    if (sp.code == "1000")
                    {
                        // The save call also fetches and saves all remaining pages, so its result
                        // stands for the whole sync.
                        return Save4ABminfo(sp.data, Url_4AQueryDepartment, accessToken, authKey);
                    }
                    else
                    {
                        rMsg = sp.msg;
                        warningInfo.Error("获取4A平台组织数据错误", ititUrlok, result, rMsg);
                        return false;
                    }

                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the save call and its page requests also end here, since
                // Save4ABminfo has no handler of its own; rMsg is not set on this path.
                warningInfo.Error("获取4A平台组织数据错误", ititUrlok, result, ex);
                return false;
            }
        }

        /// <summary>
        /// 保存4A部门数据
        /// </summary>
        public bool Save4ABminfo(BMResponseitem_4A res, string url, string accesstoken, string appId)
        {

            // Each item is matched by DEPNUM: unknown codes are inserted, and existing rows get
            // every field except the key overwritten.
            DAOBase dao = DataProvider.GetDao();
            // A null res or res.data throws here and the exception reaches the caller.
            foreach (var item in res.data)
            {
                var bm = (IMP_BMInfo)dao.SelectObject(new IMP_BMInfo { DEPNUM = item.depNum });
                if (bm == null)
                {
                    IMP_BMInfo newBm = new IMP_BMInfo();
                    newBm.NAME = item.name;
                    newBm.DEPNUM = item.depNum;
                    newBm.PARENTNUM = item.parentNum;
                    newBm.PARENTNUMS = item.parentNums;
                    newBm.STATUS = item.status;
                    // The whole attrs object is stored as JSON text in ATTRS; a null attrs is
                    // stored as the text null.
                    newBm.ATTRS = Newtonsoft.Json.JsonConvert.SerializeObject(item.attrs);
                    newBm.SORT = item.sort;
                    // DJSJ comes from the local clock, formatted with the current culture because
                    // the model holds it as a string.
                    newBm.DJSJ = DateTime.Now.ToString();
                    // Every synced row, new or updated, gets CLBJ "0".
                    newBm.CLBJ = "0";
                    dao.Insert(newBm);

                }
                else
                {
                    bm.NAME = item.name;
                    bm.PARENTNUM = item.parentNum;
                    bm.PARENTNUMS = item.parentNums;
                    bm.STATUS = item.status;
                    bm.ATTRS = Newtonsoft.Json.JsonConvert.SerializeObject(item.attrs);
                    bm.SORT = item.sort;
                    bm.CLBJ = "0";
                    bm.DJSJ = DateTime.Now.ToString();
                    dao.Update(bm);
                }


            }

            // Paging goes on only when both flags are true; an unpaged reply or the last page ends
            // the chain with true.
            if (res.hasPaged && res.hasNext)
            {
                int pageNo;
                // The next page number is derived from currentPage: "3" requests "4", while an
                // unparsable value leaves pageNo at 0 and requests "1".
                int.TryParse(res.currentPage, out pageNo);
                // The taskId of this page is sent back together with the key and the next page
                // number.
                var dicParameter = new
                {
                    withRootDepartment = appId,
                    taskId = res.taskId,
                    currentPage = (pageNo + 1).ToString()
                };
                string result = HttpPost(url, dicParameter, "Bearer " + accesstoken);
                BMResponse_4A sp = JsonConvert.DeserializeObject<BMResponse_4A>(result);
                warningInfo.Error("获取4A平台组织分页数据", sp);
                if (sp.code == "1000")
                {
                    // Each further page adds one level of recursion, so N pages nest N calls, and
                    // the last page's true or false is passed back up through all of them.
                    return Save4ABminfo(sp.data, url, accesstoken, appId);
                }
                else
                {
                    // Rows saved from earlier pages are left as the DAO wrote them; this method
                    // does nothing to undo them and only returns false.
                    warningInfo.Error("获取4A平台组织数据错误", result, sp, sp.msg);
                    return false;
                }

            }
            return true;

        }

        /// <summary>
        /// 内部识别4A平台数据->部门数据类
        /// </summary>
        public class BMResponse_4A
        {
            /// <summary>
            /// 返回码
            /// </summary>
            public string code;
            /// <summary>
            /// 部门数据结果
            /// </summary>
            public BMResponseitem_4A data;

            /// <summary>
            /// 返回消息
            /// </summary>
            public string msg;
        }

        /// <summary>
        /// 内部识别4A平台数据->部门数据类->明细
        /// </summary>
        public class BMResponseitem_4A
        {
            /// <summary>
            /// 任务id(唯一标识) --利用任务id可以下载已生成的数据,以免重复生成 包含hasNext且为true
            /// </summary>
            public string taskId;
            /// <summary>
            /// 是否存在分页
            /// </summary>
            public bool hasPaged;
            /// <summary>
            /// 当前页
            /// </summary>
            public string currentPage;
            /// <summary>
            /// 页数
            /// </summary>
            public string totalPage;
            /// <summary>
            /// 总数量
            /// </summary>
            public string total;
            /// <summary>
            /// 是否还有下一页
            /// </summary>
            public bool hasNext;
            /// <summary>
            /// 时间戳
            /// </summary>
            public string timestamp;
            /// <summary>
            /// 部门结果集合
            /// </summary>
            public List<AuthOrg> data;
        }


        /// <summary>
        /// 内部识别4A平台数据->部门->部门数据
        /// </summary>
        public class AuthOrg
        {
            /// <summary>
            /// 	部门唯一标志
            /// </summary>
            public string depNum;
            /// <summary>
            /// 	父部门编码
            /// </summary>
            public string parentNum;
            /// <summary>
            /// 	父部门编码集合
            /// </summary>
            public string parentNums;
            /// <summary>
            /// 	部门名称
            /// </summary>
            public string name;
            /// <summary>
            /// 	部门状态，1：启用 0：禁用
            /// </summary>
            public string status;
            /// <summary>
            /// 	排序
            /// </summary>
            public string sort;
            /// <summary>
            /// 单位信息
            /// </summary>
            public Attrs attrs;
        }

        /// <summary>
        /// Serialized whole into IMP_BM.ATTRS by Save4ABminfo rather than mapped to separate
        /// columns.
        /// </summary>
        public class Attrs
        {
            /// <summary>
            /// 上级单位
            /// </summary>
            public string SuperiorDepartments;

            /// <summary>
            /// 部门名称
            /// </summary>
            public string DepartmentName;

            /// <summary>
            /// 部门编码
            /// </summary>
            public string DepartmentNumber;

            /// <summary>
            /// 排序
            /// </summary>
            public string sort;

            /// <summary>
            /// 部门状态，1：启用 0：禁用
            /// </summary>
            public string depStatus;
        }


        #endregion

        #region 获取user数据
        /// <summary>
        /// 同步4A用户数据
        /// </summary>
        public static bool S_AutoGetUserList(ref string rMsg)
        {
            // Static entry point that builds a fresh manager on every call; its catch covers
            // failures outside AutoGetUserList's own handler, such as while constructing the
            // instance, and puts the exception message into rMsg.
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoGetUserList(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                ManagerBase.bfLog.Error(ex);
                return false;
            }

        }
        /// <summary>
        /// 同步4A用户数据
        /// </summary>
        public bool AutoGetUserList(ref string rMsg)
        {
            // Follows the same steps as AutoGetBmList with the user query URL and the user
            // response classes; rMsg is set only when the reply code is not "1000".
            string ititUrlok = string.Empty;
            string Url_4AQueryUser = string.Empty;
            string authKey = string.Empty;
            string result = string.Empty;
            try
            {
                string accessToken = Get4AAccessToken();
                if (!string.IsNullOrEmpty(accessToken))
                {
                    BFSYS_APPSInfo bFSYS_APPSInfo = new BFSYS_APPSInfo();
                    bFSYS_APPSInfo.SYSID = "610";
                    bFSYS_APPSInfo.APPNAME = "4A平台获取用户地址";
                    // The first row for the user-URL APPNAME supplies URL and key; with no row
                    // both stay empty and the post still goes out.
                    DataTable dt = GetBfsysAppSInfoList(bFSYS_APPSInfo);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        Url_4AQueryUser = dt.Rows[0]["APPURL"].ToString();
                        authKey = dt.Rows[0]["APPKEY"].ToString();
                    }

                    var dicParameter = new
                    {
                        withRootDepartment = authKey
                    };
                    result = HttpPost(Url_4AQueryUser, dicParameter, "Bearer " + accessToken);
                    USERResponse_4A sp = JsonConvert.DeserializeObject<USERResponse_4A>(result);
                    // Only code and msg are logged for the first page, not the user list itself.
                    warningInfo.Error("获取4A平台用户数据", sp.code, sp.msg);
                    if (sp.code == "1000")
                    {
                        return Save4AUserinfo(sp.data, Url_4AQueryUser, accessToken, authKey);
                    }
                    else
                    {
                        rMsg = sp.msg;
                        warningInfo.Error("获取4A平台用户数据错误", ititUrlok, result, rMsg);
                        return false;
                    }
                    
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised while saving users, such as an item with a null attributes or
                // an empty deptNums list, end here with false.
                warningInfo.Error("获取4A平台用户数据错误", ititUrlok, result, ex);
                return false;
            }
        }

        /// <summary>
        /// 保存4A用户数据
        /// </summary>
        public bool Save4AUserinfo(USERResponseitem_4A res, string url, string accesstoken, string appId)
        {

            // Users are matched by PRINCIPALID and inserted or overwritten the same way
            // departments are.
            DAOBase dao = DataProvider.GetDao();
            foreach (var item in res.data)
            {
                var user = (IMP_RYXXInfo)dao.SelectObject(new IMP_RYXXInfo { PRINCIPALID = item.principalId});
                if (user == null)
                {
                    IMP_RYXXInfo newUser = new IMP_RYXXInfo();
                    newUser.PRINCIPALID = item.principalId;
                    newUser.SORT = item.sort;
                    newUser.PASSWORD = item.password;
                    newUser.STATUS = item.status;
                    // item.attributes must be present; a null value throws here and stops the rest
                    // of the page and all later pages.
                    newUser.USER_NAME = item.attributes.realName;
                    newUser.DEPTNUMS = item.attributes.deptNums;
                    newUser.SJHM = item.attributes.phone;
                    newUser.EMAIL = item.attributes.email;
                    newUser.DJSJ = DateTime.Now.ToString();
                    // DEPTNUM takes the first entry of the deptNums list, while DEPTNUMS keeps the
                    // attributes.deptNums string as it is; a null or empty list throws.
                    newUser.DEPTNUM =  item.deptNums[0];
                    // New and updated users alike get CLBJ "0".
                    newUser.CLBJ = "0";
                    dao.Insert(newUser);

                }
                else
                {
                    user.SORT = item.sort;
                    user.PASSWORD = item.password;
                    user.STATUS = item.status;
                    user.USER_NAME = item.attributes.realName;
                    user.DEPTNUMS = item.attributes.deptNums;
                    user.DJSJ = DateTime.Now.ToString();
                    user.DEPTNUM = item.deptNums[0];
                    user.SJHM = item.attributes.phone;
                    user.EMAIL = item.attributes.email;
                    user.CLBJ = "0";
                    dao.Update(user);
                }
                

            }

            if (res.hasPaged && res.hasNext)
            {
                int pageNo;
                // Same page arithmetic as for departments: currentPage "2" requests "3", and an
                // unparsable value requests "1".
                int.TryParse(res.currentPage, out pageNo);
                var dicParameter = new
                {
                    withRootDepartment = appId,
                    taskId = res.taskId,
                    currentPage = (pageNo + 1).ToString()
                };
                string result = HttpPost(url, dicParameter, "Bearer " + accesstoken);
                USERResponse_4A sp = JsonConvert.DeserializeObject<USERResponse_4A>(result);
                warningInfo.Error("获取4A平台组织分页数据", sp.code, sp.msg);
                if (sp.code == "1000")
                {
                    // Recurses once per further page until a reply has no next page or returns a
                    // code other than "1000".
                    return Save4AUserinfo(sp.data, url, accesstoken, appId);
                }
                else
                {
                    warningInfo.Error("获取4A平台组织数据错误", result, sp, sp.msg);
                    return false;
                }

            }
            return true;

        }

        /// <summary>
        /// 内部识别4A平台数据->用户数据类
        /// </summary>
        public class USERResponse_4A
        {
            /// <summary>
            /// 返回码
            /// </summary>
            public string code;
            /// <summary>
            /// 用户数据结果
            /// </summary>
            public USERResponseitem_4A data;

            /// <summary>
            /// 返回消息
            /// </summary>
            public string msg;
        }

        /// <summary>
        /// 内部识别4A平台数据->用户数据类->明细
        /// </summary>
        public class USERResponseitem_4A
        {
            /// <summary>
            /// 任务id(唯一标识) --利用任务id可以下载已生成的数据,以免重复生成 包含hasNext且为true
            /// </summary>
            public string taskId;
            /// <summary>
            /// 是否存在分页
            /// </summary>
            public bool hasPaged;
            /// <summary>
            /// 当前页
            /// </summary>
            public string currentPage;
            /// <summary>
            /// 页数
            /// </summary>
            public string totalPage;
            /// <summary>
            /// 总数量
            /// </summary>
            public string total;
            /// <summary>
            /// 是否还有下一页
            /// </summary>
            public bool hasNext;
            /// <summary>
            /// 时间戳
            /// </summary>
            public string timestamp;
            /// <summary>
            /// 用户结果集合
            /// </summary>
            public List<AuthUser> data;
        }


        /// <summary>
        /// 用户数据
        /// </summary>
        public class AuthUser
        {
            /// <summary>
            /// 	用户唯一标志
            /// </summary>
            public string principalId;
            /// <summary>
            /// 密码
            /// </summary>
            public string password;
            /// <summary>
            /// 部门编码集合
            /// </summary>
            public List<string> deptNums;
            /// <summary>
            /// 状态
            /// </summary>
            public string status;
            /// <summary>
            /// 排序
            /// </summary>
            public string sort;
            /// <summary>
            /// 属性
            /// </summary>
            public Attributes attributes;
        }

        /// <summary>
        /// Save4AUserinfo copies only realName, deptNums, phone and email into IMP_RYXX; idCard and
        /// employeeStatus are deserialized but not stored.
        /// </summary>
        public class Attributes
        {
            /// <summary>
            /// 部门编码集合
            /// </summary>
            public string deptNums;
            /// <summary>
            /// 电话
            /// </summary>
            public string phone;

            /// <summary>
            /// 邮箱
            /// </summary>
            public string email;

            /// <summary>
            /// 真姓名
            /// </summary>
            public string realName;

            /// <summary>
            /// 身份证号码
            /// </summary>
            public string idCard;

            /// <summary>
            /// 状态
            /// </summary>
            public string employeeStatus;

        }


        #endregion
        /// <summary>
        /// Maps a row of IMP_RYXX with PRINCIPALID as the primary key the sync looks users up by;
        /// every column is held as a string, including those marked NUMBER and DATE.
        /// </summary>
        [Serializable]
        [DataProvider.ModelDescription(TableName = "IMP_RYXX")]
        public class IMP_RYXXInfo
        {
            public IMP_RYXXInfo() { }
            /// <summary>
            /// The one-argument constructor sets only the key, which is what a lookup needs.
            /// </summary>
            public IMP_RYXXInfo(String pk_PRINCIPALID) { PRINCIPALID = pk_PRINCIPALID; }
            /// <summary>
            /// 唯一标识
            /// </summary>
            private String _principalid;
            [OracleDbTypeAttribute("VARCHAR2")]
            [PrimaryKey]
            public String PRINCIPALID
            {
                get { return _principalid; }
                set { _principalid = value; }
            }
            /// <summary>
            /// 用户名
            /// </summary> 
            private String _user_name;
            public String USER_NAME
            {
                get { return _user_name; }
                set { _user_name = value; }
            }

            /// <summary>
            /// 密码
            /// </summary> 
            private String _password;
            [OracleDbTypeAttribute("VARCHAR2")]
            public String PASSWORD
            {
                get { return _password; }
                set { _password = value; }
            }
            /// <summary>
            /// 部门
            /// </summary> 
            private String _deptnum;
            [OracleDbTypeAttribute("VARCHAR2")]
            public String DEPTNUM
            {
                get { return _deptnum; }
                set { _deptnum = value; }
            }

            /// <summary>
            /// 邮箱
            /// </summary> 
            private String _email;
            [OracleDbTypeAttribute("VARCHAR2")]
            public String EMAIL
            {
                get { return _email; }
                set { _email = value; }
            }
            /// <summary>
            /// 手机号码
            /// </summary> 
            private String _sjhm;
            [OracleDbTypeAttribute("VARCHAR2")]
            public String SJHM
            {
                get { return _sjhm; }
                set { _sjhm = value; }
            }
        
            /// <summary>
            /// 所属部门
            /// </summary>
            private String _deptNums;
            [OracleDbTypeAttribute("VARCHAR2")]
            public String DEPTNUMS
            {
                get { return _deptNums; }
                set { _deptNums = value; }
            }
            /// <summary>
            /// 状态
            /// </summary>
            private String _status;
            [OracleDbTypeAttribute("NUMBER")]
            public String STATUS
            {
                get { return _status; }
                set { _status = value; }
            }
            /// <summary>
            /// 排序
            /// </summary>
            private String _sort;
            [OracleDbTypeAttribute("NUMBER")]
            public String SORT
            {
                get { return _sort; }
                set { _sort = value; }
            }

            /// <summary>
            /// 登记时间
            /// </summary>
            private String _djsj;
            /// <summary>
            /// Filled with DateTime.Now.ToString() by the sync, so its text follows the current
            /// culture.
            /// </summary>
            [OracleDbTypeAttribute("DATE")]
            public String DJSJ
            {
                get { return _djsj; }
                set { _djsj = value; }
            }

            /// <summary>
            /// 处理标记
            /// </summary>
            private String _clbj;
            /// <summary>
            /// Set to "0" on every insert and update made by the sync.
            /// </summary>
            [OracleDbTypeAttribute("NUMBER")]
            public String CLBJ
            {
                get { return _clbj; }
                set { _clbj = value; }
            }
        }

        /// <summary>
        /// 部门中间表
        /// </summary>
        [Serializable]
        [DataProvider.ModelDescription(TableName = "IMP_BM")]
        public class IMP_BMInfo
        {
            /// <summary>
            /// The key-only constructor builds the same lookup object that Save4ABminfo creates
            /// with an object initializer.
            /// </summary>
            public IMP_BMInfo() { }
            public IMP_BMInfo(String pk_DEPNUM) { DEPNUM = pk_DEPNUM; }
            /// <summary>
            /// 部门名称
            /// </summary> 
            private String _name;
            [OracleDbTypeAttribute("VARCHAR2")]
            public String NAME
            {
                get { return _name; }
                set { _name = value; }
            }
            /// <summary>
            /// 部门编码
            /// </summary> 
            private String _depnum;
            [OracleDbTypeAttribute("VARCHAR2")]
            [PrimaryKey]
            public String DEPNUM
            {
                get { return _depnum; }
                set { _depnum = value; }
            }

            /// <summary>
            /// 父部门编码
            /// </summary> 
            private String _parentnum;
            [OracleDbTypeAttribute("VARCHAR2")]
            public String PARENTNUM
            {
                get { return _parentnum; }
                set { _parentnum = value; }
            }
            /// <summary>
            /// 父部门编码集合
            /// </summary> 
            private String _parentnums;
            [OracleDbTypeAttribute("VARCHAR2")]
            public String PARENTNUMS
            {
                get { return _parentnums; }
                set { _parentnums = value; }
            }
            /// <summary>
            /// 状态
            /// </summary>
            private String _status;
            [OracleDbTypeAttribute("NUMBER")]
            public String STATUS
            {
                get { return _status; }
                set { _status = value; }
            }
            /// <summary>
            /// 排序
            /// </summary>
            private String _sort;
            [OracleDbTypeAttribute("NUMBER")]
            public String SORT
            {
                get { return _sort; }
                set { _sort = value; }
            }
            /// <summary>
            /// 单位信息
            /// </summary>
            private String _attrs;
            /// <summary>
            /// Receives the JSON text of the reply's attrs object.
            /// </summary>
            [OracleDbTypeAttribute("VARCHAR2")]
            public String ATTRS
            {
                get { return _attrs; }
                set { _attrs = value; }
            }

            /// <summary>
            /// 登记时间
            /// </summary>
            private String _djsj;
            [OracleDbTypeAttribute("DATE")]
            public String DJSJ
            {
                get { return _djsj; }
                set { _djsj = value; }
            }

            /// <summary>
            /// 处理标记
            /// </summary>
            private String _clbj;
            [OracleDbTypeAttribute("NUMBER")]
            public String CLBJ
            {
                get { return _clbj; }
                set { _clbj = value; }
            }
        }
    }
}
