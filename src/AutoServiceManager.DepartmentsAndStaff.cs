/*
 * Pulls department and staff data from outside services and writes it into local department,
 * person and operator tables. WeChat Work departments are fetched either with one head-office
 * corpid/secret from app settings or with per-store credentials from FDDEF extension fields.
 * Tokens are cached per store key, and SaveWeChatBmInfo walks the parent/child tree recursively,
 * giving each new department a hierarchical code. A separate endpoint under the SZCZSJUrl setting
 * supplies a flat department list and a staff list. Department codes follow a layout string whose
 * first digit is the level count and each later digit is one level's code width; getpcode and
 * SaveWeChatBmInfo both read it that way.
 */
using BFLogFactory;
using DataProvider;
using System;
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;
using System.Data;
using System.Text;
using Newtonsoft.Json.Linq;
using BaseUtilsNew;
using CacheLibrary;
using System.Net;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace lorlatro.AutoManager
{
    public partial class AutoServiceManager : ManagerBase
    {
        /// <summary>
        /// Finds the parent code and level of a department code by adding the layout's level
        /// widths, starting at the second character of bmfs, until the running total equals the
        /// code length. Example with bmfs "522222" and code "010203": the totals are 2, 4, 6. At i
        /// = 3 the total matches, so level becomes "3", the last width 2 is cut off and "0102" is
        /// returned. A level-1 code such as "03" gives "" as parent and level "1".
        /// </summary>
        public string getpcode(string code, string bmfs, ref string level)
        {
            int leng = 0;  //获取部门代码的长度
            // If no running total equals the code length, level keeps the caller's value and leng
            // ends as the sum of all widths, which is then subtracted from the code length.
            for (int i = 1; i < bmfs.Length; i++)
            {
                leng = leng + Convert.ToInt16(bmfs.Substring(i, 1));
                if (leng == code.Length)
                {
                    // Only the width of the matching level is removed, so the result is the code
                    // one level up.
                    leng = Convert.ToInt16(bmfs.Substring(i, 1));
                    level = i.ToString();
                    break;
                }
            }
            return code.Substring(0, code.Length - leng);
        }

        /// <summary>
        /// Reads one system parameter by record number. An app setting named BFCONFIG plus the
        /// number wins; otherwise the first CUR_VAL row of BFCONFIG with LIBID 30 is returned. The
        /// result is null for an empty number, a non-numeric one, or no row.
        /// </summary>
        public string Get_XTCS(string jlbh)
        {
            if (string.IsNullOrEmpty(jlbh)) return null;
            string key = "BFCONFIG" + jlbh;
            // When the app setting exists, the database is not queried at all.
            if (ConfigurationManager.AppSettings[key] != null) return ConfigurationManager.AppSettings[key];
            long jlbhValue;
            // Only a number that parses as long reaches the SQL text, which is built by string
            // concatenation.
            if (!long.TryParse(jlbh, out jlbhValue)) return null;
            string sql = "select CUR_VAL from BFCONFIG where LIBID=30 and JLBH =" + jlbh;
            DataTable dt = DataProvider.ExecuteTable(sql);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }

            return null;
        }

        /// <summary>
        /// Runs the WeChat department sync on a new manager; exceptions that escape it are logged
        /// and reported through rMsg.
        /// </summary>
        public static bool S_AutoGetWeChatDepartmentList(ref string rMsg)
        {
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoGetWeChatDepartmentList(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 自动根据各门店扩展参数获取企业微信制定得部门列表数据
        /// </summary>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public bool AutoGetWeChatDepartmentList(ref string rMsg)
        {
            // Works in two modes. When corpid and secret are both set in app settings, one
            // head-office fetch is made under the unsuffixed cache key. Otherwise every FDDEF
            // store with its own CORPID and SECRET extension values is fetched under a key ending
            // in its store number.
            try
            {
                //先来判断是否总部那是否有配置微信参数如果有则使用配置的参数
                string corpid = System.Configuration.ConfigurationManager.AppSettings["corpid"];
                string secret = System.Configuration.ConfigurationManager.AppSettings["secret"];
                if (!string.IsNullOrEmpty(corpid) && !string.IsNullOrEmpty(secret))
                {
                    string token = "";
                    // Remembers whether the token came from the cache. The stale-token retry below
                    // is only allowed in that case, so a token that was just fetched is never
                    // retried in a loop.
                    bool cachedToken = GetCache<string>("LORLATRO_FDBH_WECHAT_ACCESTOKEN_") != null;
                    if (!cachedToken)
                    {
                        // The boolean result is ignored. Success is judged by reading the cache
                        // again, because GetAccess_token stores whatever token it received.
                        GetAccess_token(corpid, secret, "");
                    }
                    token = GetCache<string>("LORLATRO_FDBH_WECHAT_ACCESTOKEN_");
                    if (!string.IsNullOrEmpty(token))
                    {
                        // The department list URL comes from the departmentUrl setting, with the
                        // token appended as the access_token query parameter.
                        string url = System.Configuration.ConfigurationManager.AppSettings["departmentUrl"];
                        string requestUrl = string.Empty;
                        string pageStr = string.Empty;
                        try
                        {
                            requestUrl = url + "?access_token=" + token;
                            pageStr = BaseUtilsNew.WebRequest.HttpGet(requestUrl);
                            // The raw response is written to the warning log on every call, not
                            // only on failure.
                            warningInfo.Error("获取企业微信组织信息数据", pageStr);
                            ResponseReturn rg = JsonConvert.DeserializeObject<ResponseReturn>(pageStr);
                            if (rg.errcode == "0")
                            {
                                // Parameter 115 gives the department code layout; with no value,
                                // the default "522222" means five levels of two digits each.
                                string fdtable = Get_XTCS("115");
                                if (string.IsNullOrEmpty(fdtable))
                                {
                                    fdtable = "522222";
                                }
                                // levels is the first layout digit and bounds the recursion depth
                                // in SaveWeChatBmInfo.
                                int levels = int.Parse(fdtable.Substring(0, 1));

                                // Starts at level 1 with parent id "0" and an empty parent code;
                                // the empty store number marks the rows as head-office ones.
                                SaveWeChatBmInfo("0", "", "", 1, levels, fdtable, rg.department);
                            }
                            else if ((rg.errcode == "40014" || rg.errcode == "42001") && cachedToken)
                            {
                                // For these two error codes a cached token is treated as stale: it
                                // is dropped and the whole method runs again, which fetches a new
                                // token. On the second pass cachedToken is false, so a repeat of
                                // the error falls to the else branch and returns false.
                                System.Web.HttpRuntime.Cache.Remove("LORLATRO_FDBH_WECHAT_ACCESTOKEN_");
                                return AutoGetWeChatDepartmentList(ref rMsg);
                            }
                            else
                            {
                                rMsg = rg.errmsg;
                                return false;
                            }
                            return true;
                        }
                        catch (Exception errr)
                        {
                            warningInfo.Error("获取企业微信组织架构错误", requestUrl, pageStr, errr);
                            return false;
                        }
                    }
                    else
                    {
                        rMsg = "获取企业微信token失败";
                        return false;
                    }
                }
                else
                {
                    // Store mode: every FDDEF row is loaded and its extension fields are searched
                    // for CORPID and SECRET values.
                    FDDEFInfo[] fDDEFis = (FDDEFInfo[])DataProvider.GetDao().SelectList(new FDDEFInfo());
                    warningInfo.Error("获取企业微信组织信息数据:门店", fDDEFis);
                    foreach (FDDEFInfo fddef in fDDEFis)
                    {
                        // Reset per store so one store's credentials never carry over to the next.
                        corpid = "";
                        secret = "";
                        string sql = @" SELECT I.JLBH, I.FIELDID, I.FIELDVALUE, B.FIELDCODE,B.FIELDNAME  FROM B2C_TABLE_EXT B,B2C_TABLE_EXTITEM I 
                                        WHERE B.FIELDID = I.FIELDID   AND B.TBLNAME = 'FDDEF' AND I.JLBH=" + fddef.FDBH;
                        DataTable fddt = DataProvider.ExecuteTable(sql);
                        // If a field code appears more than once, the last row read wins.
                        for (int i = 0; i < fddt.Rows.Count; i++)
                        {
                            if (fddt.Rows[i]["FIELDCODE"].ToString() == "CORPID")
                            {
                                corpid = fddt.Rows[i]["FIELDVALUE"].ToString();
                            }
                            if (fddt.Rows[i]["FIELDCODE"].ToString() == "SECRET")
                            {
                                secret = fddt.Rows[i]["FIELDVALUE"].ToString();
                            }
                        }
                        if (!string.IsNullOrEmpty(corpid) && !string.IsNullOrEmpty(secret))
                        {
                            warningInfo.Error("获取企业微信组织信息数据:门店参数", fddef.FDBH);
                            warningInfo.Error("获取企业微信组织信息数据:门店参数corpid", corpid);
                            // The secret itself is not written out; only a mask is logged.
                            warningInfo.Error("获取企业微信组织信息数据:门店参数secret", "******");
                            string token = "";
                            // Each store has its own cache entry, keyed by the prefix plus FDBH,
                            // so tokens of different corps do not overwrite each other.
                            bool cachedToken = GetCache<string>("LORLATRO_FDBH_WECHAT_ACCESTOKEN_" + fddef.FDBH) != null;
                            if (!cachedToken)
                            {
                                GetAccess_token(corpid, secret, fddef.FDBH);
                            }
                            token = GetCache<string>("LORLATRO_FDBH_WECHAT_ACCESTOKEN_" + fddef.FDBH);
                            warningInfo.Error("获取企业微信组织信息数据:门店参数accesstoken", string.IsNullOrEmpty(token) ? "" : "******");
                            if (!string.IsNullOrEmpty(token))
                            {
                                string url = System.Configuration.ConfigurationManager.AppSettings["departmentUrl"];
                                string requestUrl = string.Empty;
                                string pageStr = string.Empty;
                                try
                                {
                                    requestUrl = url + "?access_token=" + token;
                                    pageStr = BaseUtilsNew.WebRequest.HttpGet(requestUrl);
                                    warningInfo.Error("获取企业微信组织信息数据", pageStr);
                                    ResponseReturn rg = JsonConvert.DeserializeObject<ResponseReturn>(pageStr);
                                    // A non-zero error code outside the stale-token case is
                                    // skipped here without setting rMsg, and the loop moves on to
                                    // the next store.
                                    if (rg.errcode == "0")
                                    {
                                        string fdtable = Get_XTCS("115");
                                        if (string.IsNullOrEmpty(fdtable))
                                        {
                                            fdtable = "522222";
                                        }
                                        int levels = int.Parse(fdtable.Substring(0, 1));

                                        // Same as head-office mode, but the store number is passed
                                        // so new WECHAT_BM rows carry it and lookups match on it.
                                        SaveWeChatBmInfo("0", "", fddef.FDBH, 1, levels, fdtable, rg.department);
                                    }
                                    else if ((rg.errcode == "40014" || rg.errcode == "42001") && cachedToken)
                                    {
                                        // Dropping the store's token and recursing restarts the
                                        // whole store loop from the first store. Stores already
                                        // handled are fetched again, and their departments are
                                        // looked up again before any insert.
                                        System.Web.HttpRuntime.Cache.Remove("LORLATRO_FDBH_WECHAT_ACCESTOKEN_" + fddef.FDBH);
                                        return AutoGetWeChatDepartmentList(ref rMsg);
                                    }
                                }
                                catch (Exception errr)
                                {
                                    warningInfo.Error("获取企业微信组织架构错误", requestUrl, pageStr, errr);
                                    // A request or parse exception ends the whole run with false,
                                    // so later stores are not processed.
                                    return false;
                                }
                            }
                        }
                    }
                }
                // Reached after the store loop, including when no store has credentials.
                return true;
            }
            catch (Exception e)
            {
                warningInfo.Error("获取企业微信组织信息数据异常", e);
                return false;
            }
        }
        /// <summary>
        /// 存储企业微信组织信息数据
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="parentBmdm"></param>
        /// <param name="fdbh"></param>
        /// <param name="level"></param>
        /// <param name="levels"></param>
        /// <param name="bmfs"></param>
        /// <param name="departments"></param>
        public void SaveWeChatBmInfo(string parentId, string parentBmdm, string fdbh, int level, int levels, string bmfs, List<Department> departments)
        {
            // Inserts the children of parentId at one level and recurses into each child until
            // level reaches levels. xh becomes the highest sequence number already used under this
            // parent, so new codes continue after it.
            int xh = 0;
            // Level 1 looks up the largest whole code among level-1 rows. There is no store
            // filter, so head-office and store rows share one sequence.
            string sql = " SELECT MAX(BMDM) AS BMDM FROM WECHAT_BM WHERE BMJB=" + level;
            if (level == 1)     //总部
            {
                // Top-level departments are selected by parentid "0", whatever the caller passed.
                parentId = "0"; //根据企业微信department里面的逻辑处理的
            }
            else
            {
                // leng becomes the parent code length, the sum of the widths of levels 1 to
                // level-1. With "522222" and level 3 that is 2 + 2 = 4.
                int leng = 0;
                for (int i = 1; i < level; i++)
                {
                    leng = leng + Convert.ToInt16(bmfs.Substring(i, 1));
                }
                // Deeper levels take the largest suffix after the parent prefix, among rows of
                // this level whose first leng characters equal parentBmdm.
                sql = "SELECT MAX(substr(BMDM," + (leng + 1) + ")) AS BMDM " +
           "  FROM WECHAT_BM WHERE BMJB = " + level + " AND substr(BMDM,0," + leng + ")=" + parentBmdm;
            }
            // Where yields an empty list when there are no children, and the loop body then simply
            // does not run.
            List<Department> list = departments.Where(p => p.parentid == parentId).ToList();
            if (list != null)
            {
                // The negated comparison sorts by order descending, so the child with the highest
                // order value gets the lowest new code.
                list.Sort(delegate (Department a, Department b) { return -a.order.CompareTo(b.order); });
                DataTable dt = DataProvider.ExecuteTable(sql);
                // An empty result or a NULL maximum leaves xh at 0, so the first code at a fresh
                // level is 1 padded to the level width.
                if (dt.Rows.Count > 0 && !string.IsNullOrEmpty(dt.Rows[0]["BMDM"].ToString())) xh = int.Parse(dt.Rows[0]["BMDM"].ToString());
                int i = 1;

                DataProvider.DAO dao = DataProvider.GetDao();
                foreach (Department d in list)
                {
                    string childBmdm = "";
                    // A department already saved for this store keeps its code and is only
                    // descended into. It is matched by WECHATID and FDBH, with an empty store
                    // number passed as null.
                    WECHAT_BMInfo query = (WECHAT_BMInfo)dao.SelectObject(new WECHAT_BMInfo() { WECHATID = d.id, FDBH = string.IsNullOrEmpty(fdbh) ? null : fdbh });
                    if (query == null)
                    {
                        WECHAT_BMInfo bm = new WECHAT_BMInfo();
                        if (string.IsNullOrEmpty(bm.DEPTID))
                        {
                            // New rows get their DEPTID from the UpdateBHZT counter for WECHAT_BM.
                            bm.DEPTID = UpdateBHZT("WECHAT_BM");
                        }

                        // The code is the parent code plus (xh + i), left-padded to this level's
                        // width. Example: parent "01", level 2, layout "522222", existing maximum
                        // suffix 3. The first new child gets "0104" and the next "0105". PadLeft
                        // never cuts digits, so a number wider than the level width produces a
                        // longer code.
                        bm.BMDM = parentBmdm + (xh + i).ToString().PadLeft(int.Parse(bmfs.Substring(level, 1)), '0');
                        // i only advances on inserts, so existing children do not use up sequence
                        // numbers.
                        i++;
                        bm.WECHATID = d.id;
                        bm.WECHATNAME = d.name;           //这个名称
                        bm.WECHAT_EN = d.name_en;        //英文名称
                        bm.WECHAT_PARENTID = d.parentid;
                        bm.FDBH = fdbh;
                        // MJBZ is "1" only at the deepest configured level.
                        bm.MJBZ = level == levels ? "1" : "0";
                        string bmlevel = "";                            /**取下部门级别 */
                        // BMJB comes from the new code's length via getpcode; for example, a
                        // four-character code under "522222" gives "2".
                        string pbmdm = getpcode(bm.BMDM, bmfs, ref bmlevel);
                        bm.BMJB = bmlevel;
                        dao.Insert(bm);
                        childBmdm = bm.BMDM;
                    }
                    else
                    {
                        childBmdm = query.BMDM;
                    }
                    // Children below the last configured level are never read.
                    if (level + 1 > levels) continue;
                    // Recursion passes the child's WeChat id as parent id and its code, new or
                    // stored, as parent code.
                    SaveWeChatBmInfo(d.id, childBmdm, fdbh, level + 1, levels, bmfs, departments);
                }
            }
        }

        /// <summary>
        /// Requests a token from the accessTokenUrl setting and caches it with AddCache under the
        /// token prefix plus fdbh, which is empty for head office. Returns true only when a
        /// non-empty token came back; any exception is logged and gives false.
        /// </summary>
        public bool GetAccess_token(string corpid, string secret, string fdbh)
        {
            string requestUrl = string.Empty;
            string pageStr = string.Empty;
            string url = System.Configuration.ConfigurationManager.AppSettings["accessTokenUrl"];
            string access_token = "";
            try
            {
                // corpid and secret go into the query string as they are, without URL encoding.
                requestUrl = url + "?corpid=" + corpid + "&corpsecret=" + secret;
                pageStr = BaseUtilsNew.WebRequest.HttpGet(requestUrl);
                ResponseReturn rg = JsonConvert.DeserializeObject<ResponseReturn>(pageStr);
                access_token = rg.access_token;
                // Caching happens before the emptiness check, so an empty token is stored as well;
                // callers read the cache rather than this method's return value.
                AddCache("LORLATRO_FDBH_WECHAT_ACCESTOKEN_" + fdbh, null, 100, access_token);
                if (string.IsNullOrEmpty(access_token))
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                bfLog.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 取拼音码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string GetPYM(string str)
        {
            string pyCode = "";
            string val = str;
            // Builds a short code from a name. Digits and ASCII letters are kept as they are and
            // spaces are dropped. Characters whose code lies between 19968 and 40869 are replaced
            // by one letter from GetPYChar, and anything else is skipped.
            for (int i = 0; i < val.Length; i++)
            {
                char character = val[i];
                if ((character >= '0') && (character <= '9'))
                {
                    pyCode = pyCode + character;
                    continue;
                }
                if ((((character >= 'a') && (character <= 'z')) || ((character >= 'A') && (character <= 'Z'))))
                {
                    pyCode = pyCode + character;
                    continue;
                }
                if (character == ' ')
                    continue;
                if ((character >= 19968) && (character <= 40869))
                {
                    pyCode = pyCode + GetPYChar(character.ToString());
                    continue;
                }
            }
            // Only the first five characters are kept, then upper-cased. Example: "ab 12cd" gives
            // "ab12cd", which is cut to "ab12c" and returned as "AB12C".
            if (pyCode.Length > 5) pyCode = pyCode.Substring(0, 5);
            pyCode = pyCode.ToUpper();
            return pyCode;
        }

        /// <summary>
        /// Maps one character to a single letter by its bytes in Encoding.Default, the system's
        /// default code page. It needs at least two bytes: the first is taken as the high byte and
        /// the second as the low byte of a number.
        /// </summary>
        private string GetPYChar(string c)
        {
            byte[] array = new byte[2];
            array = System.Text.Encoding.Default.GetBytes(c);
            int i = array[0] * 256 + array[1];
            // The number is checked against ascending thresholds, and the first threshold it stays
            // under picks the letter; values below the lowest give "_".
            if ((i < 45217)) return "_";
            if ((i < 45253)) return "a";
            if ((i < 45761)) return "b";
            if ((i < 46318)) return "c";
            if ((i < 46826)) return "d";
            if ((i < 47010)) return "e";
            if ((i < 47297)) return "f";
            if ((i < 47614)) return "g";
            if ((i < 48119)) return "h";
            if ((i < 49062)) return "j";
            if ((i < 49324)) return "k";
            if ((i < 49896)) return "l";
            if ((i < 50371)) return "m";
            if ((i < 50614)) return "n";
            if ((i < 50622)) return "o";
            if ((i < 50906)) return "p";
            if ((i < 51387)) return "q";
            if ((i < 51446)) return "r";
            if ((i < 52218)) return "s";
            if ((i < 52698)) return "t";
            if ((i < 52980)) return "w";
            if ((i < 53689)) return "x";
            if ((i < 54481)) return "y";
            if ((i < 55290)) return "z";
            // Values at or above the highest threshold give "", so the character adds nothing to
            // the code.
            return "";
        }

        /// <summary>
        /// 取数据给去更新部门
        /// </summary>
        /// <param name="rMsg">异常</param>
        /// <returns>true成功，false失败</returns>
        public static bool S_AutoGetBMList_ZALVEVO(ref string rMsg)
        {
            // Runs the SZCZSJUrl department sync on a new manager, mapping escaping exceptions to
            // false with the message in rMsg.
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoGetBMList_ZALVEVO(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取32位MD5加密
        /// </summary>
        /// <param name="inputstr"></param>
        /// <param name="_input_charset"></param>
        /// <returns></returns>
        public static string GetMD5(String inputstr, String _input_charset)
        {
            // Hashes the input's bytes in the named encoding with MD5; Encoding.GetEncoding throws
            // for an unknown charset name.
            System.Security.Cryptography.MD5 md5Hasher = new MD5CryptoServiceProvider();
            byte[] data = md5Hasher.ComputeHash(Encoding.GetEncoding(_input_charset).GetBytes(inputstr));
            // BitConverter writes upper-case hex pairs separated by hyphens; removing the hyphens
            // gives a 32-character string.
            return BitConverter.ToString(data).Replace("-", "");
        }

        /// <summary>
        /// 本地化自动取组织信息数据
        /// </summary>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public bool AutoGetBMList_ZALVEVO(ref string rMsg)
        {
            // Posts an empty code and name filter to CoprationList under the SZCZSJUrl setting.
            // When errcode is "0", it writes the returned cmplist into BM through
            // SaveBmInfoZALVEVO. Returns false only when the request, parsing or saving throws.
            string url = System.Configuration.ConfigurationManager.AppSettings["SZCZSJUrl"];
            // The sign is the MD5 of the literal text "&t=TIME", and the same literal is sent as
            // the t parameter, so both parts stay constant between runs.
            string sign = GetMD5("&t=TIME", "UTF-8");
            url = url + "/CoprationList?sign=" + sign + "&t=TIME";
            string args = "{\"code\":\"\",\"name\":\"\"}";
            string pagestr = string.Empty;
            try
            {
                pagestr = PostRequestData(url, args);
                warningInfo.Error("获取组织信息数据", pagestr);
                ResponseReturnZALVEVO rg = JsonConvert.DeserializeObject<ResponseReturnZALVEVO>(pagestr);
                if (rg.errcode == "0")
                {
                    // Appending "" turns a null parameter into an empty string, so the default
                    // layout applies.
                    string fdtable = Get_XTCS("101") + "";
                    if (string.IsNullOrEmpty(fdtable))
                    {
                        fdtable = "522222";
                    }
                    int levels = int.Parse(fdtable.Substring(0, 1)); //部门编码级数
                    SaveBmInfoZALVEVO(fdtable, rg.cmplist);
                }

                // A non-zero errcode also ends here with true, and rMsg is left untouched.
                return true;
            }
            catch (Exception errr)
            {
                warningInfo.Error("获取组织架构信息错误", args, pagestr, errr);
                return false;
            }
        }

        /// <summary>
        /// 自动取组织信息
        /// </summary>
        /// <param name="bmfs">部门级数</param>
        /// <param name="departments">数据集</param>
        public void SaveBmInfoZALVEVO(string bmfs, List<DepartmentZALVEVO> departments)
        {
            // Upserts each received department into BM by its code, in list order. The level is
            // worked out from the code length, so parents need not come first; with "522222", code
            // "0102" is stored with BMJB "2".
            int xh = 1;

            // The shared dao member is created on first use and then kept.
            if (dao == null) dao = DataProvider.GetDao();
            foreach (DepartmentZALVEVO d in departments)
            {
                // int.Parse throws on a missing or non-numeric level, which leaves the loop and
                // reaches the caller's catch.
                int level = int.Parse(d.level);                   //部门等级

                BMInfo query = (BMInfo)dao.SelectObject(new BMInfo() { BMDM = d.code });
                bool isEdit = true;
                // New departments get a DEPTID from the BM counter, with type and handling fields
                // set to "0". Existing rows keep those values and only have name, leaf flag and
                // level overwritten.
                if (query == null)
                {
                    isEdit = false;
                    query = new BMInfo();
                    query.DEPTID = UpdateBHZT("BM");
                    query.DEPT_TYPE = "0"; //默认为门店
                    query.GLFS = "0";    //出库自动处理
                }
                query.BMDM = d.code;
                xh = xh + 1;
                query.DEPT_NAME = d.name;          //部门名称
                query.MJBZ = d.flag;
                string pLevel = "";                                /**取下部门级别 */
                string pbmdm = getpcode(query.BMDM, bmfs, ref pLevel);
                query.BMJB = pLevel;
                // isEdit picks Update for rows found by code and Insert for new ones.
                if (!isEdit)
                {
                    dao.Insert(query);
                }
                else
                {
                    dao.Update(query);
                }
            }
        }
        /// <summary>
        /// 自动取人员信息
        /// </summary>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public static bool S_AutoGetUserList_ZALVEVO(ref string rMsg)
        {
            // Runs the staff sync on a new manager, mapping escaping exceptions to false with the
            // message in rMsg.
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoGetUserList_ZALVEVO(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// 自动取人员信息
        /// </summary>
        /// <param name="rMsg"></param>
        /// <returns>true成功，false失败</returns>
        public bool AutoGetUserList_ZALVEVO(ref string rMsg)
        {
            // Posts an empty filter to GetStaff. For each returned staff member, it either creates
            // a person, type row, operator and channel mapping, or updates the ones found through
            // the login name. Per-member failures are logged and skipped; only a failure of the
            // request or parsing returns false.
            string args = string.Empty;
            string pagestr = string.Empty;
            try
            {
                string url = System.Configuration.ConfigurationManager.AppSettings["SZCZSJUrl"];  //请求url
                string sign = GetMD5("&t=TIME", "UTF-8");
                url = url + "/GetStaff?sign=" + sign + "&t=TIME";
                args = "{\"idno\":\"\",\"name\":\"\"}";
                pagestr = PostRequestData(url, args);
                warningInfo.Error("获取人员信息数据", pagestr);
                UserResponseReturnZALVEVO rg = JsonConvert.DeserializeObject<UserResponseReturnZALVEVO>(pagestr);
                if (rg.errcode == "0")
                {
                    // Parameter 12 is the width of new person codes, 6 when unset.
                    string fdtable = Get_XTCS("12") + "";
                    if (string.IsNullOrEmpty(fdtable))
                    {
                        fdtable = "6";
                    }
                    foreach (UserInfoZALVEVO u in rg.stafflist)
                    {
                        // Each member runs in its own try, so one bad record does not stop the
                        // rest.
                        try
                        {
                            //1.先找是否有该员工存在
                            XTCZYModelInfo xtczy = (XTCZYModelInfo)DataProvider.GetDao().SelectObject(new XTCZYModelInfo { LOGINNAME = u.logincode });
                            // An unknown deptcode gives a null department, and the person is saved
                            // with an empty DEPTID.
                            BMInfo bml = (BMInfo)DataProvider.GetDao().SelectObject(new BMInfo { BMDM = u.deptcode });
                            //2.如果不存在则新增一个
                            if (xtczy == null)
                            {
                                // A new person gets a PERSON_ID from the RYXX counter, and that id
                                // links all four rows written below.
                                RYXXInfo ryinfo = new RYXXInfo();
                                ryinfo.PERSON_ID = UpdateBHZT("RYXX");
                                // The person code is the separate RYXX_RYDM counter left-padded
                                // with zeros; with width 6, a counter value of "42" becomes
                                // "000042".
                                ryinfo.RYDM = UpdateBHZT("RYXX_RYDM").PadLeft(int.Parse(fdtable), '0');
                                ryinfo.WORK_TYPE = "0";
                                ryinfo.SFZHM = u.idno;//身份证号
                                ryinfo.PERSON_NAME = u.name;
                                // Only source status "2" maps to the left state; any other value,
                                // including null, counts as employed.
                                ryinfo.STATUS = u.status == "2" ? "0" : "1"; //0.离职，1.在职
                                ryinfo.DEPTID = bml == null ? "" : bml.DEPTID;
                                ryinfo.PYM = GetPYM(u.name);
                                ryinfo.DJR = "-1";
                                ryinfo.DJRMC = "自动导入";
                                ryinfo.WORK_TYPE = "0";
                                ryinfo.DJSJ = u.entrytime;
                                ryinfo.LZRQ = u.leavedate;
                                ryinfo.EMAIL = u.email;
                                ryinfo.SJHM = u.mobile;
                                DataProvider.GetDao().Insert(ryinfo);

                                RYXX_TYPEInfo ryty = new RYXX_TYPEInfo();
                                ryty.PERSON_ID = ryinfo.PERSON_ID;
                                ryty.WORK_TYPE = "0"; //员工
                                DataProvider.GetDao().Insert(ryty);

                                XTCZYModelInfo czy = new XTCZYModelInfo();
                                czy.PERSON_ID = ryinfo.PERSON_ID;
                                czy.LOGINNAME = u.logincode;
                                // The initial password comes from BFCONFIG record 14; without that
                                // record, the operator is inserted without a password.
                                BFCONFIGInfo bfc = (BFCONFIGInfo)DataProvider.GetDao().SelectObject(new BFCONFIGInfo { JLBH = "14" });
                                if (bfc != null)
                                {
                                    czy.LOGIN_PASSWORD = bfc.CUR_VAL;
                                    Security sc = new Security();
                                    // The value is padded with spaces to 12 characters before
                                    // EncryptStr is applied.
                                    czy.LOGIN_PASSWORD = sc.EncryptStr(czy.LOGIN_PASSWORD.PadRight(12, ' '));
                                }
                                DataProvider.GetDao().Insert(czy);
                                XTCZY_DZInfo dz = new XTCZY_DZInfo();
                                dz.PERSON_ID = ryinfo.PERSON_ID;
                                // Channel 7 links the person to the external login name.
                                dz.CHANNEL_CODE = "7";
                                dz.RYDM = u.logincode;
                                DataProvider.GetDao().Insert(dz);
                            }
                            else //3.如果存在则修改人员相关的信息
                            {
                                // Existing operators are matched by login name, and their person
                                // row is fetched by PERSON_ID. If that row is missing, the
                                // assignments below throw, and the member is logged and skipped.
                                RYXXInfo ryinfo = (RYXXInfo)DataProvider.GetDao().SelectObject(new RYXXInfo { PERSON_ID = xtczy.PERSON_ID });
                                ryinfo.PERSON_NAME = u.name;
                                ryinfo.PYM = GetPYM(u.name);
                                ryinfo.SFZHM = u.idno;
                                ryinfo.STATUS = u.status == "2" ? "0" : "1"; //0.离职，1.在职
                                ryinfo.DEPTID = bml == null ? "" : bml.DEPTID;
                                ryinfo.XGRQ = DateTime.Now.ToString();
                                ryinfo.XGR = "-1";
                                ryinfo.XGRMC = "自动导入";
                                ryinfo.DJSJ = u.entrytime;
                                ryinfo.LZRQ = u.leavedate;
                                ryinfo.EMAIL = u.email;
                                ryinfo.SJHM = u.mobile;
                                DataProvider.GetDao().Update(ryinfo);

                                // Operator and channel rows are rebuilt as new objects holding
                                // only PERSON_ID and login name. They are inserted when no row
                                // exists for the person, and passed to Update otherwise.
                                XTCZYModelInfo czy = (XTCZYModelInfo)DataProvider.GetDao().SelectObject(new XTCZYModelInfo { PERSON_ID = ryinfo.PERSON_ID });
                                XTCZYModelInfo czy1 = new XTCZYModelInfo();
                                czy1.PERSON_ID = ryinfo.PERSON_ID;
                                czy1.LOGINNAME = u.logincode;
                                if (czy == null)
                                {
                                    DataProvider.GetDao().Insert(czy1);
                                }
                                else
                                {
                                    DataProvider.GetDao().Update(czy1);
                                }
                                XTCZY_DZInfo dz = (XTCZY_DZInfo)DataProvider.GetDao().SelectObject(new XTCZY_DZInfo { PERSON_ID = ryinfo.PERSON_ID });
                                XTCZY_DZInfo dz1 = new XTCZY_DZInfo();
                                dz1.PERSON_ID = ryinfo.PERSON_ID;
                                dz1.CHANNEL_CODE = "7";
                                dz1.RYDM = u.logincode;
                                if (dz == null)
                                {
                                    DataProvider.GetDao().Insert(dz1);
                                }
                                else
                                {
                                    DataProvider.GetDao().Update(dz1);
                                }
                            }
                        }
                        catch (Exception err)
                        {
                            // The failing record and the exception are logged together, and the
                            // loop goes on.
                            warningInfo.Error("获取人员信息数据处理出错", u, err);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                warningInfo.Error("获取人员信息错误", args, pagestr, e);
                return false;
            }
        }

        /// <summary>
        /// 自动去修改人员状态
        /// </summary>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public static bool S_AutoXTCZYJY(ref string rMsg)
        {
            // Runs the leaving-date status job on a new manager, mapping escaping exceptions to
            // false.
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoXTCZYJY(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 自动去修改人员状态
        /// </summary>
        /// <returns></returns>
        public bool AutoXTCZYJY(ref string rMsg)
        {
            // A single UPDATE sets STATUS 0 for every person who has an operator row and whose
            // LZRQ is before SYSDATE; repeating it changes nothing further. Rows with a NULL LZRQ
            // never match, since a comparison with NULL is not true.
            try
            {

                //离职日期小于今天则自动修改为离职状态
                string sql = "UPDATE RYXX SET STATUS=0 WHERE PERSON_ID IN (SELECT PERSON_ID R FROM RYXX R WHERE EXISTS (SELECT 1 FROM XTCZY WHERE PERSON_ID=R.PERSON_ID) AND R.LZRQ<SYSDATE)";
                DataProvider.ExecuteNonQuery(sql);


                return true;
            }
            catch (Exception e)
            {

                warningInfo.Error("人员离职状态修改", e);
                return false;
            }
        }

        #region  处理增加门店修改 人员门店权限信息（主要是接口的作用）
        /// <summary>
        /// 处理增加门店修改 人员门店权限信息（主要是接口的作用）
        /// </summary>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public static bool S_AutoSaveCzyFdqx(ref string rMsg)
        {
            // Runs the store-permission job on a new manager, mapping escaping exceptions to false
            // with the message in rMsg.
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoSaveCzyFdqx(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 自动根据添加门店调用crm修改权限
        /// </summary>
        /// <returns></returns>
        public bool AutoSaveCzyFdqx(ref string rMsg)
        {
            // Grants store permissions to persons not yet tied to any store and notifies the CRM
            // interface. For each FDDEF store with ADDBJ 1, every such person gets a CZYGROUP_FDQX
            // row and one CRM call. The store moves to ADDBJ 2 only when every call for it
            // succeeded.
            try
            {
                //解决各种接口对接问题
                //1.取门店存在部门但是人员没有权限的人员取出来
                string sql = @"SELECT * FROM RYXX X WHERE NOT EXISTS(SELECT 1 FROM (
                          SELECT DISTINCT A.PERSON_ID,C.FDBH
                          FROM RYXX A,BM B, FDDEF C,BM M  WHERE A.DEPTID = B.DEPTID
                          AND B.BMDM LIKE M.BMDM || '%' AND M.FDBH=C.FDBH ) A WHERE A.FDBH<>0 AND A.PERSON_ID=X.PERSON_ID
                         )  ";
                // Selects persons with no (person, store) pair other than store 0. A pair exists
                // when the person's department code starts with the code of a department bound to
                // a store.
                DataTable rytb = DataProvider.ExecuteTable(sql);
                //2.取未同步的门店
                string sql1 = " SELECT * FROM FDDEF WHERE ADDBJ=1 ";
                DataTable fdb = DataProvider.ExecuteTable(sql1);
                // Both lists must be non-empty; with no such persons, pending stores stay at ADDBJ
                // 1 and are read again next run.
                if (rytb != null && rytb.Rows.Count > 0 && fdb != null && fdb.Rows.Count > 0)
                {
                    for (int i = 0; i < fdb.Rows.Count; i++)
                    {
                        bool synced = true;
                        for (int n = 0; n < rytb.Rows.Count; n++)
                        {
                            //--删除数据，然后新增
                            int id = 100000000 + Convert.ToInt32(rytb.Rows[n]["PERSON_ID"].ToString());
                            // The permission row id is 100000000 plus PERSON_ID, so person 25
                            // gives "100000025".
                            CZYGROUP_FDQXInfo model = new CZYGROUP_FDQXInfo();
                            model.FDBH = fdb.Rows[i]["FDBH"].ToString();
                            model.ID = id.ToString();
                            // Deleting by the same id and store before inserting lets a store that
                            // stayed at ADDBJ 1 be processed again on a later run.
                            DataProvider.GetDao().Delete(new CZYGROUP_FDQXInfo { ID = id.ToString(), FDBH = fdb.Rows[i]["FDBH"].ToString() });
                            DataProvider.GetDao().Insert(model);

                            //调用接口
                            string appUrl = "";
                            string appOp = "BFPLAT.CRM.UPDATEPERSONQX";
                            string appKey = "";
                            string appsecret = "";
                            BFSYS_APPSInfo apps = new BFSYS_APPSInfo();
                            apps.SYSID = "301";
                            apps.APPNAME = "CRM接口服务";
                            // The CRM app settings (SYSID 301) are looked up once per person
                            // inside the loop. A missing URL, key or secret marks the store as not
                            // synced.
                            DataTable ArrData = GetBfsysAppSInfoList(apps);
                            if (ArrData != null && ArrData.Rows.Count > 0)
                            {
                                appUrl = ArrData.Rows[0]["APPURL"].ToString();
                                appKey = ArrData.Rows[0]["APPKEY"].ToString();
                                appsecret = ArrData.Rows[0]["APPSECRET"].ToString();
                            }
                            if (!string.IsNullOrEmpty(appUrl) && !string.IsNullOrEmpty(appKey) && !string.IsNullOrEmpty(appsecret))
                            {
                                warningInfo.Info("增加门店开始调用CRM接口同步门店权限：", fdb.Rows[i]["FDBH"].ToString());

                                List<CRM_STOREList> CRM_STOREList = new List<CRM_STOREList>();
                                CRM_STOREList.Add(
                                    new CRM_STOREList
                                    {
                                        FDBH = fdb.Rows[i]["FDBH"].ToString(),
                                    }
                                );
                                var dis = new
                                {
                                    PERSON_ID = rytb.Rows[n]["PERSON_ID"].ToString(),
                                    LISTS = CRM_STOREList,
                                    FDBH = fdb.Rows[i]["FDBH"].ToString()
                                };

                                string args = JsonConvert.SerializeObject(dis);
                                string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                // The body wraps the serialized person and store in a
                                // format/timestamp/data envelope; this exact string is both sent
                                // and signed.
                                string postData = "{\"format\":\"json\",\"timestamp\":\"" + timestamp + "\",\"data\":" + args + "}";
                                // The signature is Security.GetMD5 over secret + body + secret,
                                // upper-cased when placed in the URL.
                                string md5 = Security.GetMD5(appsecret + postData + appsecret, "utf-8");
                                // appKey fills both the source and the dest parameters.
                                string url1 = string.Format("{0}?source={1}&dest=" + appKey + "&op=" + appOp + "&verifycode=" + md5.ToUpper(), appUrl, appKey);
                                string pagestr = PostRequestData(url1, postData);
                                warningInfo.Info("调用CRM接口处理结果", pagestr);
                                JObject j = JObject.Parse(pagestr);
                                warningInfo.Info("调用CRM接口处理结果", j);
                                // Each call is still made after an earlier one failed; synced only
                                // records whether all of them returned RetCode and SubRetCode "0".
                                synced = synced && (string)j["RetCode"] == "0" && (string)j["SubRetCode"] == "0";
                            }
                            else
                                synced = false;
                        }
                        //3.修改状态
                        string sql2 = " UPDATE BFPUB10.FDDEF SET ADDBJ=2 WHERE FDBH=" + fdb.Rows[i]["FDBH"].ToString();
                        // Marking happens per store after its person loop, so a store with any
                        // failed call keeps ADDBJ 1.
                        if (synced)
                            DataProvider.ExecuteNonQuery(sql2);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                rMsg = e.Message;
                bfLog.Error(e);
                return false;
            }
        }
        #endregion

        #region 获取本次调用的AccessToken
        /// <summary>
        /// 获取本次调用的 AccessToken
        /// </summary>
        /// <returns></returns>
        public string Get4AAccessToken()
        {
            // Gets a client-credentials token from the 4A platform configured as SYSID 610.
            // Returns the token when code is "1000", otherwise logs and returns null; rMsg only
            // carries the error text into the log.
            string rMsg = "";
            string url = string.Empty;
            string appKey = string.Empty;
            string appSecret = string.Empty;
            string ret = string.Empty;

            try
            {
                BFSYS_APPSInfo a2 = new BFSYS_APPSInfo();
                a2.SYSID = "610";
                a2.APPNAME = "4A平台token地址";
                DataTable ArrData = GetBfsysAppSInfoList(a2);
                if (ArrData != null && ArrData.Rows.Count > 0)
                {
                    url = ArrData.Rows[0]["APPURL"].ToString();
                    appKey = ArrData.Rows[0]["APPKEY"].ToString();
                    appSecret = ArrData.Rows[0]["APPSECRET"].ToString();
                }

                // Form fields for the client-credentials grant; when no config row was found, key
                // and secret are sent as empty values.
                Dictionary<string, string> PostDic = new Dictionary<string, string>();
                PostDic.Add("grant_type", "client_credentials");
                PostDic.Add("client_id", appKey);
                PostDic.Add("client_secret", appSecret);
                ret = this.PostRequestData(url, PostDic);
                JObject JSON = JObject.Parse(ret);
                // Keys are matched case-insensitively. A missing code key makes GetValue return
                // null and ToString throw, which the catch turns into null.
                if (JSON.GetValue("code", StringComparison.OrdinalIgnoreCase).ToString() == "1000")
                {
                    // data is re-parsed from its string form, and token is read from the result.
                    JObject Detail = JObject.Parse(JSON.GetValue("data", StringComparison.OrdinalIgnoreCase).ToString());
                    string strret = Detail.GetValue("token", StringComparison.OrdinalIgnoreCase).ToString();

                    return strret;
                }
                else
                {
                    rMsg = JSON.GetValue("msg", StringComparison.OrdinalIgnoreCase).ToString();
                    warningInfo.Error("获取4A平台access_token错误", url, ret, rMsg);
                    return null;
                }
            }
            catch (Exception r)
            {
                warningInfo.Error("获取4A平台access_token错误", url, ret, r);
                return null;
            }
        }

        /// <summary>
        /// PostRequestData
        /// </summary>
        /// <param name="url"></param>
        /// <param name="PostDic"></param>
        /// <returns></returns>
        private string PostRequestData(string url, Dictionary<string, string> PostDic)
        {
            // Sends a form POST and returns the response body read as UTF-8. Errors are not caught
            // here; GetResponse throws WebException for failure status codes.
            string result = "";
            // ServicePointManager.SecurityProtocol is process-wide, so this setting also applies
            // to later requests elsewhere in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebRequest req = (HttpWebRequest)System.Net.WebRequest.Create(url);

            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // 300000 ms is five minutes.
            req.Timeout = 300000;
            StringBuilder builder = new StringBuilder();
            int i = 0;
            foreach (var item in PostDic)
            {
                if (i > 0)
                    builder.Append("&");
                // Values are URL-encoded but keys are not, and pairs are joined with "&". Example:
                // client_id "a b" becomes "client_id=a+b".
                builder.AppendFormat("{0}={1}", item.Key, System.Web.HttpUtility.UrlEncode(item.Value));
                i++;
            }
            byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
            req.ContentLength = data.Length;
            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(data, 0, data.Length);
                reqStream.Close();
            }

            // The whole body is read to the end and returned whatever its content; the caller
            // decides how to parse it.
            HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
            Stream stream = resp.GetResponseStream();
            //获取响应内容
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                result = reader.ReadToEnd();
            }
            return result;
        }

        /// <summary>
        /// HttpPost
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postdata"></param>
        /// <param name="accesstoken"></param>
        /// <returns></returns>
        public static string HttpPost(string url, object postdata, string accesstoken)
        {
            // Serializes postdata to JSON, posts it with the token as the raw Authorization header
            // value, and returns the body as UTF-8. Exceptions reach the caller.
            string Parameters = JsonConvert.SerializeObject(postdata);
            byte[] bs = Encoding.UTF8.GetBytes(Parameters);
            HttpWebRequest req = (HttpWebRequest)System.Net.WebRequest.Create(url);
            // With KeepAlive false, the connection is closed after each call.
            req.KeepAlive = false;
            req.Method = "POST";
            req.ContentType = "application/json";
            req.ContentLength = bs.Length;
            req.Headers.Add("Authorization", accesstoken);

            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
            }
            using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
            using (StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }
        #endregion

        #region 获取4A部门列表
        /// <summary>
        /// 自动根据各门店扩展参数获取企业微信制定得部门列表数据
        /// </summary>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public static bool S_AutoGetBmList(ref string rMsg)
        {
            // Runs AutoGetBmList on a new manager; escaping exceptions are logged and returned as
            // false with the message in rMsg.
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoGetBmList(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;
            }
        }
        #endregion
    }
}
