/*
 * Pushes warning messages to a BFPLAT gateway and keeps the warning tables in step with what was
 * sent. One path reads pending BFV10_WARNING_LOG rows, collapses them by LOG_CONTENT_MD5, and
 * marks them in progress. It then posts each group in parallel through one HttpClient and writes a
 * final status per group. A second path reads due BFV10_WARNING_DEF rows, posts each through
 * ProcessBFPLATFun, which signs a JSON envelope and sends it with PostRequestData, and then stamps
 * the definition's LAST_EXEC_TIME. The tables are the state shared between passes: a log row
 * counts as a send only at STATUS 1, and BFCHECKDEF.MAX_EXEC_TIMES caps both which rows get
 * inserted and which rows get picked for sending.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using BFLogFactory;
using DataProvider;
using BaseUtilsNew;
using CacheLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace lorlatro.AutoManager
{
    /// <summary>
    /// 同步服务管理
    /// </summary>
    public partial class AutoServiceManager : ManagerBase
    {
        #region 自动发送9.0的预警日志
        /// <summary>
        /// 自动发送预警日志
        /// </summary>
        /// <returns></returns>
        private bool _AutoSendBfv10WarningLogMessage(ref string rMsg)
        {
            // Returns true with an empty rMsg when nothing is pending. Returns false when the log
            // query reports an error or anything in the outer try throws, with rMsg holding the
            // reason.
            rMsg = "";
            bool result = true;

            // A missing setting becomes an empty string instead of null and is passed on
            // unchanged.
            string serverUrl = ConfigurationManager.AppSettings["bfplatServerUrl"] == null ? "" : ConfigurationManager.AppSettings["bfplatServerUrl"];
            string appKey = ConfigurationManager.AppSettings["bfplatAppKey"] == null ? "" : ConfigurationManager.AppSettings["bfplatAppKey"];
            string appSecret = ConfigurationManager.AppSettings["bfplatAppSecret"] == null ? "" : ConfigurationManager.AppSettings["bfplatAppSecret"];
            string apiName = "BFPLAT.B2COUT.MESSAGE.SEND";

            try
            {

                // rMsg is empty on success, so a non-empty message is the only failure signal
                // checked here; the returned list is null in that case.
                List<BFV10_WARNING_LOGExtInfo> objWaringInfo = GetBfv10WarningLogInfoList(DataProvider, out rMsg);
                if (!string.IsNullOrEmpty(rMsg))
                {
                    warningInfo.Error("BFV10预警推送失败", rMsg);
                    return false;
                }
                if (objWaringInfo == null || objWaringInfo.Count == 0)
                {
                    return true;
                }

                // Rows sharing LOG_CONTENT_MD5 collapse into one message, so identical content is
                // sent once per run. Fields take the group maximum, LOG_CONTENT takes the first
                // row's value, and TIMES is summed. Example: three rows with the same hash and
                // TIMES 1 each become one item with TIMES 3 and the largest ID and LOGID.
                List<BFV10_WARNING_LOGExtInfo> objWaringInfoByMd5 = objWaringInfo.GroupBy(o => new { o.LOG_CONTENT_MD5 }).Select(
                        g => new BFV10_WARNING_LOGExtInfo()
                        {
                            LOG_CONTENT_MD5 = g.Key.LOG_CONTENT_MD5,
                            ID = g.Max(c => c.ID),
                            DJSJ = g.Max(c => c.DJSJ),
                            LOGID = g.Max(c => c.LOGID),
                            LOG_CONTENT = g.FirstOrDefault().LOG_CONTENT,
                            SYSID = g.Max(c => c.SYSID),
                            SENDTYPE = g.Max(c => c.SENDTYPE),
                            SENDUSERS = g.Max(c => c.SENDUSERS),
                            CHANNELID = g.Max(c => c.CHANNELID),
                            TEMPLATEID = g.Max(c => c.TEMPLATEID),
                            TIMES = g.Sum(c => c.TIMES)
                        }).ToList();
                this.warningInfo.Error("BFV10预警推送数据", objWaringInfoByMd5);
                Dictionary<string, int> dict = new Dictionary<string, int>();

                List<BFV10_WARNING_LOGInfo> updateProcessInfoList = new List<BFV10_WARNING_LOGInfo>();
                int defaultTimes = 1;
                foreach (BFV10_WARNING_LOGExtInfo item in objWaringInfoByMd5)
                {
                    // Every group is first marked -2 with an in-progress remark. The final update
                    // still matches these rows, because its filter excludes only -1, 1 and 2.
                    updateProcessInfoList.Add(new BFV10_WARNING_LOGInfo() { LOG_CONTENT_MD5 = item.LOG_CONTENT_MD5, STATUS = "-2", REMARK = "处理中." });

                    // Looks up MAX_EXEC_TIMES once per distinct ID, and COALESCE turns a null
                    // column into 1.
                    if (!dict.ContainsKey(item.ID))
                    {
                        string sqlTimes = "select A.XMID,COALESCE(A.MAX_EXEC_TIMES,1) TIMES from BFCHECKDEF A WHERE A.XMID=:XMID";
                        DataTable defaultTable = this.DataProvider.ExecuteTable(sqlTimes, new { XMID = item.ID });
                        if (defaultTable != null && defaultTable.Rows.Count > 0)
                            defaultTimes = int.Parse(defaultTable.Rows[0]["TIMES"].ToString());
                        dict.Add(item.ID, defaultTimes);
                    }

                }

                if (updateProcessInfoList.Count > 0)
                {
                    try
                    {
                        // num 2 updates every row of each hash whose status is not -1, 1 or 2. A
                        // failure here is logged and sending continues.
                        UpdateWaringLogLastExecTime(this.DataProvider, updateProcessInfoList, 2);
                    }
                    catch (Exception exp)
                    {
                        warningInfo.Error("BFV10预警推送前更新数据状态时出错", updateProcessInfoList, exp);
                    }
                }

                // The list is reused to collect the per-group outcomes from the parallel loop.
                updateProcessInfoList.Clear();

                // One HttpClient is shared by all parallel sends. It is disposed only after
                // Parallel.ForEach has returned, when no iteration is still running.
                var httpClient = new HttpClient();

                // 开始并发调用接口
                // 并发
                var parallelResult = Parallel.ForEach(objWaringInfoByMd5, new ParallelOptions { MaxDegreeOfParallelism = 8 }, item =>
                {
                    // Up to eight groups are sent at once. Each iteration blocks on .Result, so a
                    // group's outcome is recorded before its iteration ends.
                    try
                    {
                        SendMessageInfo sendMessageInfo = new SendMessageInfo();
                        sendMessageInfo.type = item.SENDTYPE;
                        sendMessageInfo.user = item.SENDUSERS;
                        sendMessageInfo.content = item.LOG_CONTENT;
                        sendMessageInfo.channelId = item.CHANNELID;
                        sendMessageInfo.templateId = item.TEMPLATEID;
                        // The request is built from the aggregated group fields; RetCode 0 is
                        // treated as success.
                        var result1 = HttpClientHelper.ProcessBFPLATFunAsync<string, SendMessageInfo>(httpClient, serverUrl, apiName, new BfplatBaseRequest<SendMessageInfo>() { data = sendMessageInfo },
                            appKey, appSecret).Result;
                        if (result1.RetCode != 0)
                        {
                            string message = result1.RetMsg;
                            // List<T> is not thread-safe, so every add from the parallel body
                            // takes this lock. The remark keeps at most 20 characters, so a
                            // 35-character RetMsg is stored as its first 20.
                            lock (updateProcessInfoList)
                            {
                                updateProcessInfoList.Add(new BFV10_WARNING_LOGInfo()
                            {
                                LOG_CONTENT_MD5 = item.LOG_CONTENT_MD5,
                                    STATUS = "-1",
                                    REMARK = message.Length > 20 ? message.Substring(0, 20) : message
                            });
                            }

                            warningInfo.Error("BFV10预警推送失败", serverUrl, item.LOG_CONTENT_MD5, sendMessageInfo, 
                                    result1, message);
                      }
                      else
                        {
                            lock (updateProcessInfoList)
                            {
                            updateProcessInfoList.Add(new BFV10_WARNING_LOGInfo()
                            {
                                LOG_CONTENT_MD5 = item.LOG_CONTENT_MD5,
                                STATUS = "1",
                                REMARK = ""
                            });
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // An exception, including one rethrown through .Result, marks the group -1
                        // with the full exception message as remark.
                        warningInfo.Error("BFV10预警推送失败", exp);
                        lock (updateProcessInfoList)
                        {
                        updateProcessInfoList.Add(new BFV10_WARNING_LOGInfo()
                        {
                            LOG_CONTENT_MD5 = item.LOG_CONTENT_MD5,
                            STATUS = "-1",
                            REMARK = exp.Message
                        });
                        }
                    }

                });
                httpClient.Dispose();

                // Two passes give one row per successful hash STATUS 1 and the rest of that hash
                // STATUS 2. Example: a sent hash has three rows at -2. Pass one (num 1) sets one
                // row to 1, and in memory the 1 is then rewritten to 2. Pass two sets the other
                // two rows to 2 and skips the row already at 1. The selection query counts only
                // STATUS 1 rows, so on Oracle or MySQL each successful send adds one to that
                // count.
                if (updateProcessInfoList.Count > 0)
                {
                    try
                    {
                        // 先更新成1状态
                        UpdateWaringLogLastExecTime(this.DataProvider, updateProcessInfoList, 1);

                        // 再更新成2状态
                        foreach (BFV10_WARNING_LOGInfo item in updateProcessInfoList)
                        {
                            // Only successes change here. Entries at -1 stay as they are, so pass
                            // two also marks the remaining rows of a failed hash -1.
                            if (item.STATUS == "1")
                            {
                                item.STATUS = "2";
                            }

                        }
                        UpdateWaringLogLastExecTime(this.DataProvider, updateProcessInfoList, 2);
                    }
                    catch (Exception exp)
                    {
                        warningInfo.Error("BFV10预警推送完毕更新数据状态时出错", updateProcessInfoList, exp);
                    }
                }

            }
            catch (Exception exp)
            {
                warningInfo.Error("BFV10预警推送失败", exp);
                rMsg = exp.Message;
                result = false;
            }


            return result;
        }


        #endregion

        #region 自动发送预警日志
        /// <summary>
        /// 自动发送预警日志
        /// </summary>
        /// <returns></returns>
        public static bool S_AutoMsmqSendWarningMessage(ref string rMsg)
        {

            try
            {
                // A new instance is created per call. Any exception from construction or the send
                // comes back as false, with its message in rMsg.
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager._AutoMsmqSendWarningMessage(ref rMsg);
            }
            catch (Exception exp)
            {
                rMsg = exp.Message;
                bfLog.Error(exp);
                return false;
            }

        }

        /// <summary>
        /// 自动发送预警日志
        /// </summary>
        /// <returns></returns>
        private bool _AutoMsmqSendWarningMessage(ref string rMsg)
        {

            // Returns false without sending if the definition query fails. An empty result sends
            // nothing and returns true.
            rMsg = "";
            bool result = true;

            string serverUrl = ConfigurationManager.AppSettings["bfplatServerUrl"] == null ? "" : ConfigurationManager.AppSettings["bfplatServerUrl"];
            string appKey = ConfigurationManager.AppSettings["bfplatAppKey"] == null ? "" : ConfigurationManager.AppSettings["bfplatAppKey"];
            string appSecret = ConfigurationManager.AppSettings["bfplatAppSecret"] == null ? "" : ConfigurationManager.AppSettings["bfplatAppSecret"];
            string apiName = "BFPLAT.DINGDING.MESSAGE.SEND";


            try
            {
                // On failure null is returned and rMsg carries the query error.
                DataTable dtWarngingDef = GetBfv10WarngingDef(out rMsg);
                if (dtWarngingDef == null)
                {
                    return false;
                }

                // Milliseconds each definition waits for its send task.
                int timeOut = 10000;

                // Definitions are processed in parallel. Each iteration starts its own task and
                // blocks for up to timeOut on it.
                Parallel.ForEach(dtWarngingDef.AsEnumerable(), (item) =>
                {
                    Bfv10WarnInfo warnInfo = new Bfv10WarnInfo
                    {
                        sysid = item["SYSID"].ToString(),
                        title = item["TITLE"].ToString(),
                        message = item["MESSAGE"].ToString()
                    };
                    // The task posts the definition's SYSID, TITLE and MESSAGE as JSON. A
                    // non-empty sendMsg or an exception is only logged.
                    Task task = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            string sendMsg;
                            ProcessBFPLATFun(serverUrl, JsonConvert.SerializeObject(warnInfo), appKey, appSecret, apiName, out sendMsg);
                            if (!string.IsNullOrEmpty(sendMsg))
                            {
                                warningInfo.Error("BFV10预警推送失败", warnInfo, sendMsg);
                            }
                        }
                        catch (Exception exp)
                        {
                            warningInfo.Error("BFV10预警推送失败", warnInfo, exp);
                        }
                        // This runs after the try/catch, so LAST_EXEC_TIME is stamped even when
                        // the send failed, and the definition waits a full interval before it is
                        // due again.
                        UpdateWaringDefLastExecTime(DataProvider, item["ID"].ToString());
                    });
                    // Wait returning false only stops the waiting; the task keeps running and may
                    // still post and stamp the time later. PostRequestData allows 30 seconds, so a
                    // slow request can outlast this 10-second wait.
                    if (!task.Wait(timeOut))
                    {
                        warningInfo.Error("BFV10预警推送超时", warnInfo);
                    }
                });

            }
            catch (Exception exp)
            {
                warningInfo.Error("BFV10预警推送失败", exp);
                rMsg = exp.Message;
                result = false;
            }


            return result;
        }

        #region PostRequestData
        /// <summary>
        /// 用HttpWebRequest以Post方式进行请求数据
        /// </summary>
        /// <param name="POSTURL"></param>
        /// <param name="PostData"></param>
        /// <returns></returns>
        private static string PostRequestData(string POSTURL, string PostData)
        {
            // Sends PostData as a UTF-8 JSON body and returns the whole response body as text.
            HttpWebRequest httpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(POSTURL);
            httpWebRequest.Method = "POST";

            //转码
            UTF8Encoding utf8 = new UTF8Encoding();
            byte[] data = utf8.GetBytes(PostData);

            //添加协议头
            httpWebRequest.ContentType = "application/json";
            // 30 seconds, in milliseconds.
            httpWebRequest.Timeout = 30000;


            //添加post数据到请求流
            using (var stream = httpWebRequest.GetRequestStream())
            {
                // The body must be fully written and the stream closed before GetResponse is
                // called.
                stream.Write(data, 0, data.Length);
            }


            //获取响应内容
            var response = (HttpWebResponse)httpWebRequest.GetResponse();
            // HttpWebRequest.GetResponse throws a WebException for error HTTP statuses, so the
            // read below runs only for successful replies.
            string result = string.Empty;
            Encoding encode = Encoding.GetEncoding("UTF-8");
            using (StreamReader sr = new StreamReader(response.GetResponseStream(), encode))
            {
                result = sr.ReadToEnd();
            }

            return result;
        }
        #endregion

        #region ProcessBFPLATFun 外部接入
        public static string ProcessBFPLATFun(string url, string jsonData, string appKey, string secret,
            string apiName, out string rMsg)
        {
            // Returns the reply's Data, serialized again as JSON, when RetCode and SubRetCode are
            // both 0. Otherwise it returns null and puts the matching message in rMsg.
            rMsg = string.Empty;
            string result = string.Empty;

            var timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // jsonData is spliced in raw, so it must already be valid JSON. The timestamp uses
            // local time.
            string data = "{\"format\":\"json\",\"timestamp\":\"" + timestamp + "\",\"data\":" + jsonData + "}";
            // The signature is the uppercase MD5 of secret + body + secret, computed over the
            // exact string that is posted below.
            var verifycode = BaseUtilsNew.Security.GetMD5(secret + data + secret, "utf-8").ToUpper();

            // appKey, apiName and verifycode go into the query string without escaping, and dest
            // is fixed to BFPLAT.
            var urlnew = url + "?source=" + appKey + "&dest=BFPLAT" + "&op=" + apiName + "&verifycode=" + verifycode;

            string resultData = PostRequestData(urlnew, data);


            // Field names are matched ignoring case. If a reply lacks RetCode, or lacks SubRetCode
            // when RetCode is 0, GetValue returns null and the ToString call throws to the caller.
            var resultObj = JObject.Parse(resultData);
            var retCode = resultObj.GetValue("RetCode", StringComparison.InvariantCultureIgnoreCase).ToString();
            if (retCode == "0")
            {
                // Example: RetCode 0 with SubRetCode 7 returns null with SubRetMsg in rMsg. A
                // non-zero RetCode uses RetMsg instead.
                var subRetCode = resultObj.GetValue("SubRetCode", StringComparison.InvariantCultureIgnoreCase).ToString();
                if (subRetCode == "0")
                {
                    result = JsonConvert.SerializeObject(resultObj.GetValue("Data", StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    rMsg = resultObj.GetValue("SubRetMsg", StringComparison.InvariantCultureIgnoreCase).ToString();
                    result = null;
                }
            }
            else
            {
                rMsg = resultObj.GetValue("RetMsg", StringComparison.InvariantCultureIgnoreCase).ToString();
                result = null;
            }

            return result;

        }

        #endregion


        /// <summary>
        /// 获取预警信息
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="rSQL"></param>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public DataTable GetBfv10WarningInfo(IDataProvider _dataProvider, string rSQL, out string rMsg)
        {

            // Runs caller-supplied SQL as given. On error it returns null, sets rMsg and logs.
            DataTable dt = null;
            rMsg = string.Empty;

            try
            {
                dt = _dataProvider.ExecuteTable(rSQL);

            }
            catch (Exception exp)
            {
                rMsg = exp.Message;
                warningInfo.Error("获取预警信息失败", exp);
            }

            return dt;
        }

        /// <summary>
        /// 获取预警推送日志
        /// </summary>
        /// <param name="dataProvider"></param>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public List<BFV10_WARNING_LOGExtInfo> GetBfv10WarningLogInfoList(DataProvider.IDataProvider dataProvider, out string rMsg)
        {
            // The queries below run through this instance's DataProvider.
            IDataProvider dataProvider1 = this.DataProvider;
            rMsg = string.Empty;

            try
            {
                string strSQL = string.Empty;
                int beginIndex = 0;
                int maxRecord = 5000;

                #region strSQL
                // Selects pending (STATUS 0) rows joined to their channel. A row qualifies when
                // MAX_EXEC_TIMES for its ID (null counts as 1) exceeds the number of STATUS 1 rows
                // with the same hash, and SENDTIME is null or not yet passed. Example: a limit of
                // 3 with two sent rows qualifies, and after the third send it no longer does. With
                // no BFCHECKDEF row the subquery is NULL, the comparison is unknown, and the row
                // is left out. TIMES carries that same sent count.
                strSQL = @"SELECT
	                                A.ID,
	                                A.DJSJ,
	                                A.LOGID,
	                                A.LOG_CONTENT,
	                                A.SYSID,
	                                C.TYPE AS SENDTYPE,
	                                A.SENDUSERS,
	                                A.CHANNELID,
	                                A.TEMPLATEID,
	                                A.LOG_CONTENT_MD5,
                                    (SELECT count(1) FROM BFV10_WARNING_LOG MM WHERE MM.LOG_CONTENT_MD5=A.LOG_CONTENT_MD5 AND MM.STATUS =1) as TIMES
                                FROM
	                                BFV10_WARNING_LOG A,
	                                MESSAGECHANNEL C
                                WHERE
	                                A.CHANNELID = C.ID
	                                AND A.STATUS = 0
	                                AND (SELECT NVL(B.MAX_EXEC_TIMES,1) FROM BFCHECKDEF B WHERE B.XMID=A.ID)>(SELECT COUNT(1) FROM BFV10_WARNING_LOG MM WHERE MM.LOG_CONTENT_MD5=A.LOG_CONTENT_MD5 AND MM.STATUS =1)
	                                AND NVL(A.SENDTIME, SYSDATE)>= SYSDATE";

                #endregion

                // MySQL gets the same query, with IFNULL and SYSDATE() in place of NVL and
                // SYSDATE.
                if (GetCurrentDbType(this.DataProvider) == DbType.MySql)
                {
                    #region mysql
                    strSQL = @"SELECT
	                                A.ID,
	                                A.DJSJ,
	                                A.LOGID,
	                                A.LOG_CONTENT,
	                                A.SYSID,
	                                C.TYPE AS SENDTYPE,
	                                A.SENDUSERS,
	                                A.CHANNELID,
	                                A.TEMPLATEID,
	                                A.LOG_CONTENT_MD5,
                                    (SELECT count(1) FROM BFV10_WARNING_LOG MM WHERE MM.LOG_CONTENT_MD5=A.LOG_CONTENT_MD5 AND MM.STATUS =1) as TIMES
                                FROM
	                                BFV10_WARNING_LOG A,
	                                MESSAGECHANNEL C
                                WHERE
	                                A.CHANNELID = C.ID
	                                AND A.STATUS = 0
	                                AND (SELECT IFNULL(B.MAX_EXEC_TIMES,1) FROM BFCHECKDEF B WHERE B.XMID=A.ID)>(SELECT COUNT(1) FROM BFV10_WARNING_LOG MM WHERE MM.LOG_CONTENT_MD5=A.LOG_CONTENT_MD5 AND MM.STATUS =1)
	                                AND IFNULL(A.SENDTIME, SYSDATE())>= SYSDATE()";

                    #endregion
                }


                List<BFV10_WARNING_LOGExtInfo> result = new List<BFV10_WARNING_LOGExtInfo>();
                // Rows come back ordered by LOGID, as an array of BFV10_WARNING_LOGExtInfo.
                BFV10_WARNING_LOGExtInfo[] lists = dataProvider1.ExecuteList(maxRecord, beginIndex, typeof(BFV10_WARNING_LOGExtInfo), strSQL + " ORDER BY LOGID", null) as BFV10_WARNING_LOGExtInfo[];
                result.AddRange(lists.ToList());
                return result;

            }
            catch (Exception exp)
            {
                // On error the method returns null with rMsg set, and the sender checks rMsg
                // first.
                rMsg = exp.Message;
                warningInfo.Error("获取预警信息定义失败", exp);
            }

            return null;


        }

        /// <summary>
        /// 获取应用配置信息
        /// </summary>
        /// <param name="sInfo"></param>
        /// <returns></returns>
        public DataTable GetBfsysAppSInfoList(BFSYS_APPSInfo sInfo)
        {
            // WHERE 1=1 lets each optional filter be appended with AND. A null or empty SYSID or
            // APPNAME adds no filter, so an empty sInfo lists all apps.
            string sql = @"select SYSID,APPNAME,APPURL,APPKEY,APPSECRET,BZ,ADDITIONAL from BFSYS_APPS A WHERE 1=1 ";
            if (!string.IsNullOrEmpty(sInfo.SYSID))
            {
                // Single quotes are doubled to keep the value inside the literal: a'b becomes
                // 'a''b'.
                sql = sql + " AND A.SYSID='" + sInfo.SYSID.Replace("'", "''") + "'";
            }
            if (!string.IsNullOrEmpty(sInfo.APPNAME))
            {
                sql = sql + " AND A.APPNAME='" + sInfo.APPNAME.Replace("'", "''") + "'";
            }

            sql = sql + @"   order by A.SYSID";
            DataTable dt = DataProvider.ExecuteTable(sql, null);
            return dt;

        }

        /// <summary>
        /// 获取预警定义列表
        /// </summary>
        /// <param name="rMsg"></param>
        /// <returns></returns>
        public DataTable GetBfv10WarngingDef(out string rMsg)
        {

            IDataProvider dataProvider = this.DataProvider;

            rMsg = string.Empty;
            // Only active definitions (STATUS 1) are read. A definition is due if it was never
            // run, or if AddSeconds applied to LAST_EXEC_TIME and JGSJ gives a time earlier than
            // SYSDATE's value. Both helpers return SQL text for the current database.
            string sql = @"select *
                      from BFV10_WARNING_DEF A
                     WHERE A.STATUS = 1 AND ((A.LAST_EXEC_TIME IS NULL) OR (" + AddSeconds(dataProvider, "A.LAST_EXEC_TIME", "A.JGSJ") + "<" + SYSDATE(dataProvider) + "))";
            DataTable dt = null;

            rMsg = string.Empty;

            try
            {
                dt = dataProvider.ExecuteTable(sql);

            }
            catch (Exception exp)
            {
                rMsg = exp.Message;
                warningInfo.Error("获取预警信息定义失败", exp);
            }

            return dt;
        }

        /// <summary>
        /// 插入预警日志
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="objList"></param>
        public void InitWaringLog(IDataProvider _dataProvider, List<BFV10_WARNING_LOGInfo> objList)
        {
            try
            {
                // Builds one array per bound column, with element i belonging to objList[i], then
                // inserts all of them in one array-bound statement.
                var batchDMLParameter = new List<BatchDMLParameter>();
                BatchDMLParameter dmlParameter = new BatchDMLParameter();

                List<string> logIDList = new List<string>();
                List<long> idList = new List<long>();
                List<int> sysidList = new List<int>();
                List<DateTime> djsjList = new List<DateTime>();
                List<string> logContentList = new List<string>();
                List<string> logContentMD5List = new List<string>();

                List<int> channelidList = new List<int>();
                List<string> templateidList = new List<string>();
                List<string> sendusersList = new List<string>();
                List<string> statusList = new List<string>();

                List<long> idList1 = new List<long>();
                List<string> logContentMD5List1 = new List<string>();

                foreach (BFV10_WARNING_LOGInfo item in objList)
                {
                    logIDList.Add(item.LOGID);
                    // ID, SYSID, DJSJ and CHANNELID are parsed here. One unparsable value throws
                    // before any insert, so the whole batch is skipped and only logged.
                    idList.Add(long.Parse(item.ID));
                    sysidList.Add(int.Parse(item.SYSID));
                    djsjList.Add(DateTime.Parse(item.DJSJ));
                    logContentList.Add(item.LOG_CONTENT);
                    logContentMD5List.Add(item.LOG_CONTENT_MD5);

                    channelidList.Add(int.Parse(item.CHANNELID));
                    templateidList.Add(item.TEMPLATEID);
                    sendusersList.Add(item.SENDUSERS);
                    statusList.Add(item.STATUS);

                    // ID and the hash are bound a second time, as ID1 and LOG_CONTENT_MD51, for
                    // the guard subqueries.
                    idList1.Add(long.Parse(item.ID));
                    logContentMD5List1.Add(item.LOG_CONTENT_MD5);
                }

                dmlParameter.fieldValueInfoList.Add("LOGID", logIDList.ToArray());
                dmlParameter.fieldValueInfoList.Add("ID", idList.ToArray());
                dmlParameter.fieldValueInfoList.Add("SYSID", sysidList.ToArray());
                dmlParameter.fieldValueInfoList.Add("DJSJ", djsjList.ToArray());
                dmlParameter.fieldValueInfoList.Add("LOG_CONTENT", logContentList.ToArray());
                dmlParameter.fieldValueInfoList.Add("LOG_CONTENT_MD5", logContentMD5List.ToArray());

                dmlParameter.fieldValueInfoList.Add("CHANNELID", channelidList.ToArray());
                dmlParameter.fieldValueInfoList.Add("TEMPLATEID", templateidList.ToArray());
                dmlParameter.fieldValueInfoList.Add("SENDUSERS", sendusersList.ToArray());
                dmlParameter.fieldValueInfoList.Add("STATUS", statusList.ToArray());

                dmlParameter.fieldValueInfoList.Add("ID1", idList1.ToArray());
                dmlParameter.fieldValueInfoList.Add("LOG_CONTENT_MD51", logContentMD5List1.ToArray());
                // A row is inserted only while MAX_EXEC_TIMES for its ID (null counts as 1)
                // exceeds the number of rows already stored with that hash, whatever their status.
                // Example: a limit of 1 with one stored row gives 1 > 1, which is false, so the
                // duplicate is dropped. With no BFCHECKDEF row the subquery is NULL and nothing is
                // inserted.
                string sql = @"insert into BFV10_WARNING_LOG (LOGID,ID,SYSID,DJSJ,LOG_CONTENT,LOG_CONTENT_MD5,CHANNELID,TEMPLATEID,SENDUSERS,STATUS) 
                               SELECT :LOGID,:ID,:SYSID,:DJSJ,:LOG_CONTENT,:LOG_CONTENT_MD5,:CHANNELID,:TEMPLATEID,:SENDUSERS,:STATUS FROM DUAL WHERE  (SELECT COALESCE(B.MAX_EXEC_TIMES,1) FROM BFCHECKDEF B WHERE B.XMID=:ID1)>(SELECT COUNT(1) FROM BFV10_WARNING_LOG MM WHERE MM.LOG_CONTENT_MD5=:LOG_CONTENT_MD51)";

                // An empty list makes no database call.
                if (objList.Count > 0)
                {
                    dmlParameter.Len = objList.Count;
                    dmlParameter.rSQL = sql;
                    batchDMLParameter.Add(dmlParameter);
                    _dataProvider.BatchInsert(batchDMLParameter);
                }
            }
            catch (Exception exp)
            {
                warningInfo.Error("插入预警推送日志失败", objList, exp);

            }

        }

        /// <summary>
        /// 插入预警日志
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="obj"></param>
        public void InitWaringLog(IDataProvider _dataProvider, BFV10_WARNING_LOGInfo obj)
        {
            try
            {
                // Inserts one row directly through the DAO, without the MAX_EXEC_TIMES guard.
                // Errors are logged, not thrown.
                IDataAccess da = _dataProvider.GetDao();
                da.Insert(obj);

            }
            catch (Exception exp)
            {
                warningInfo.Error("插入预警推送日志失败", obj, exp);

            }

        }

        /// <summary>
        /// 更新预警上次执行时间
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="id"></param>
        private void UpdateWaringDefLastExecTime(IDataProvider _dataProvider, string id)
        {
            try
            {
                // Stamps the definition with database time, which GetBfv10WarngingDef compares
                // against to decide when it is next due.
                _dataProvider.ExecuteNonQuery("update BFV10_WARNING_DEF set LAST_EXEC_TIME=" + SYSDATE(_dataProvider) + " where id=:ID", new { ID = id });
            }
            catch (Exception exp)
            {

                warningInfo.Error("更新预警推送上次执行时间失败", id, exp);
            }

        }

        /// <summary>
        /// 更新预警状态
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="logContentMD5">id</param>
        /// <param name="status">状态</param>
        /// <param name="remark">备注</param>
        private void UpdateWaringLogLastExecTime(IDataProvider _dataProvider, string logContentMD5, string status, string remark)
        {
            try
            {
                // Updates every row with the hash, whatever its current status.
                _dataProvider.ExecuteNonQuery("update BFV10_WARNING_LOG set PROCESS_TIME=" + SYSDATE(_dataProvider) + ",REMARK=:REMARK,STATUS=:STATUS where LOG_CONTENT_MD5=:LOG_CONTENT_MD5", new { LOG_CONTENT_MD5 = logContentMD5, REMARK = remark, STATUS = status });
            }
            catch (Exception exp)
            {

                warningInfo.Error("推送预警更新执行时间失败", logContentMD5, exp);
            }

        }


        /// <summary>
        /// 更新预警状态
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="logContentMD5InfoList">logContentMD5InfoList</param>
        /// <param name="num">1:每个LOG_CONTENT_MD5只更新一行 2:更新全部匹配行</param>
        private void UpdateWaringLogLastExecTime(IDataProvider _dataProvider, List<BFV10_WARNING_LOGInfo> logContentMD5InfoList, int num)
        {
            try
            {
                // Uses the same array-binding pattern as the batch insert: element i of each array
                // feeds one execution of the UPDATE.
                var batchDMLParameter = new List<BatchDMLParameter>();
                BatchDMLParameter dmlParameter = new BatchDMLParameter();

                List<String> list = new List<String>();
                List<String> remarkList = new List<String>();
                List<String> statusList = new List<String>();

                foreach (BFV10_WARNING_LOGInfo item in logContentMD5InfoList)
                {
                    list.Add(item.LOG_CONTENT_MD5);
                    remarkList.Add(item.REMARK);
                    statusList.Add(item.STATUS);
                }

                dmlParameter.fieldValueInfoList.Add("REMARK", remarkList.ToArray());
                dmlParameter.fieldValueInfoList.Add("LOG_CONTENT_MD5", list.ToArray());
                dmlParameter.fieldValueInfoList.Add("STATUS", statusList.ToArray());
                // STATUS NOT IN (-1,1,2) stops finished rows from being overwritten, so updates
                // only touch rows still at another status such as 0 or -2.
                string sql = "update BFV10_WARNING_LOG set PROCESS_TIME=" + SYSDATE(_dataProvider) + ",REMARK=:REMARK,STATUS=:STATUS where LOG_CONTENT_MD5=:LOG_CONTENT_MD5 AND STATUS NOT IN (-1,1,2)";
                
                // num 1 limits each hash to one row: ROWNUM=1 on Oracle, LIMIT 1 on MySQL. Other
                // database types get no limit, so there num 1 acts like 2.
                if (num == 1)
                {
                    if (DbType.Oracle == GetCurrentDbType(_dataProvider))
                    {
                        sql += " AND ROWNUM=1";
                    }
                    if (GetCurrentDbType(_dataProvider) == DbType.MySql)
                    {
                        sql += " LIMIT 1";
                    }
                }
                // An empty list makes no database call.
                if (logContentMD5InfoList.Count > 0)
                {
                    dmlParameter.Len = logContentMD5InfoList.Count;
                    dmlParameter.rSQL = sql;
                    batchDMLParameter.Add(dmlParameter);
                    _dataProvider.BatchInsert(batchDMLParameter);
                }
            }
            catch (Exception exp)
            {

                warningInfo.Error("推送预警更新执行时间失败", logContentMD5InfoList, exp);
            }


        }

        /// <summary>
        /// 更新上次执行时间
        /// </summary>
        /// <param name="_dataProvider"></param>
        /// <param name="xmid"></param>
        private void UpdateLastExecTime(IDataProvider _dataProvider, string xmid)
        {
            try
            {
                // Aligns the new LAST_EXEC_TIME to the pattern of the stored one before writing
                // it.
                DateTime baseDT = DateTime.Now;
                // Only rows with ZXLX 3, 4 or 5 are read for alignment. The update below matches
                // on XMID alone, so other types still receive the unaligned current time.
                DataTable dt = _dataProvider.ExecuteTable("SELECT LAST_EXEC_TIME,ZXLX FROM BFCHECKDEF where XMID=:XMID AND ZXLX IN (3,4,5)", new { XMID = xmid });
                if (dt != null && dt.Rows.Count > 0)
                {
                    string lastExec = dt.Rows[0]["LAST_EXEC_TIME"].ToString();
                    if (!string.IsNullOrEmpty(lastExec))
                    {
                        DateTime lastDT = DateTime.Parse(lastExec);
                        // Seconds are cleared when the stored time falls on second 0.
                        if (lastDT.Second == 0)
                        {
                            baseDT = baseDT.AddSeconds(-baseDT.Second);
                        }
                        int[] flagArray = { 0, 10, 20, 30, 40, 50 };
                        // If the stored minute is 0, 10, 20, 30, 40 or 50, the current minute is
                        // set to it within the same hour. Example: now 14:37:42 with stored
                        // 09:20:00 gives 14:37:00, then 14:20:00. Now 14:05 with stored minute 20
                        // moves forward to 14:20.
                        if (Array.IndexOf(flagArray, lastDT.Minute) != -1)
                        {
                            baseDT = baseDT.AddMinutes(-(baseDT.Minute - lastDT.Minute));
                        }
                    }
                }

                // The time is written as a literal through to_date with a 24-hour format.
                _dataProvider.ExecuteNonQuery("update BFCHECKDEF set LAST_EXEC_TIME=to_date('" + baseDT.ToString("yyyy-MM-dd HH:mm:ss") + "','YYYY-MM-DD HH24:MI:SS') where XMID=:XMID", new { XMID = xmid });
            }
            catch (Exception exp)
            {
                warningInfo.Error("更新上次执行时间失败", xmid, exp);
            }
        }

        #endregion


        public static bool S_AutoGetNacosServerInfo(ref string rMsg)
        {
            try
            {
                // Creates a fresh instance and delegates to it. Any exception becomes false with
                // its message in rMsg and is logged through bfLog.
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager._AutoGetNacosServerInfo(ref rMsg);
            }
            catch (Exception exp)
            {
                rMsg = exp.Message;
                bfLog.Error(exp);
                return false;
            }
        }

    }


}
