/*
 * Finds check definitions in BFCHECKDEF that are active and due, runs each one's source SQL
 * against the data source its row names, and turns the results into warning-log records or
 * comparison rows. WarningMessageNew and WarningMessage handle LX=0 definitions in parallel, each
 * inside a task with a timeout. They fill a message template from every result row and pass the
 * records to InitWaringLog. AutoCheck handles LX=1 definitions one by one: it compares each value
 * column of SQLA's result with the matching SQLB row and inserts the outcome into BFDATACHECK. A
 * definition whose processing finishes without an escaping exception gets UpdateLastExecTime, so
 * it is not picked again until its interval has passed. The static S_ methods create a fresh
 * AutoServiceManager, call the instance method, and turn exceptions into false plus a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using BaseUtilsNew;
using BFLogFactory;
using DataProvider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace lorlatro.AutoManager
{
    public partial class AutoServiceManager : ManagerBase
    {
        /// <summary>
        /// Returns false if the definition query yields null, and false with rmsg set if an
        /// exception reaches the outer catch. Otherwise it returns true whatever the individual
        /// definitions returned. A task that faults makes its Wait throw, so Parallel.ForEach stops
        /// starting new iterations and rethrows an AggregateException into the outer catch.
        /// </summary>
        public bool WarningMessageNew(ref string rmsg)
        {
            // Only the outer catch sets this to false.
            bool result = true;
            try
            {
                string strSQL = string.Empty;
                // A row is due when now minus its interval is later than LAST_EXEC_TIME. ZXLX
                // picks the unit of JGSJ: 0 seconds, 1 minutes, 2 hours, 3 days, 4 months, 5
                // three-month blocks. Oracle date arithmetic counts in days, so n/(24*3600) is n
                // seconds. Example: ZXLX=1, JGSJ=15, last run 10:00. At 10:16, sysdate minus 15
                // minutes is 10:01, which is later, so the row is due. At 10:14 it is not. A null
                // JGSJ counts as 1, and a null LAST_EXEC_TIME counts as one day ago. Any other
                // ZXLX makes the CASE null, so the row is excluded.
                strSQL =
        @"select
	                                A.XMID,
	                                A.XMVER,
	                                A.XMMC,
	                                A.XXMB,
	                                IA.CONNECTION CONA,
	                                A.SQLA,
	                                IA.DBTYPE DBTYPEA,
	                                IB.CONNECTION CONB,
	                                A.SQLB,
	                                IB.DBTYPE DBTYPEB,
	                                IC.CONNECTION CONC,
	                                IC.DBTYPE DBTYPEC,
	                                A.STATUS,
	                                TO_CHAR(NVL(A.LAST_EXEC_TIME,
	                                SYSDATE),'YYYY-MM-DD HH24:MI:SS') LASTEXECTIME,
                                    NVL(A.MAX_EXEC_TIMES,1) MAX_EXEC_TIMES
                                from
	                                BFCHECKDEF A
                                LEFT JOIN BFDATASOURCEDEF IA ON
	                                A.cona = IA.id
                                LEFT JOIN BFDATASOURCEDEF IB ON
	                                A.conb = IB.id
                                LEFT JOIN BFDATASOURCEDEF IC ON
	                                A.conc = IC.id
                                WHERE
	                                A.STATUS = 1
	                                AND A.LX = 0
	                                AND
	                                (case
		                                A.ZXLX WHEN 0 THEN sysdate-nvl(A.JGSJ,
		                                1)* 1 /(24 * 3600)
		                                WHEN 1 THEN sysdate-nvl(A.JGSJ,
		                                1)* 1 /(24 * 60)
		                                WHEN 2 THEN sysdate-nvl(A.JGSJ,
		                                1)* 1 / 24
		                                WHEN 3 THEN sysdate-nvl(A.JGSJ,
		                                1)* 1
		                                WHEN 4 THEN add_months(sysdate,
		                                -1 * nvl(A.JGSJ,
		                                1))
		                                WHEN 5 THEN add_months(sysdate,
		                                -3 * nvl(A.JGSJ,
		                                1))
	                                END)
                                     >(nvl(A.LAST_EXEC_TIME,
	                                sysdate - 1))";
                // The MySQL form returns the same columns and applies the same due rule, using
                // ADDDATE intervals and DATE_FORMAT. LASTEXECTIME must stay in the same text
                // layout in both forms because it is pasted into SQLA.
                if (GetCurrentDbType(DataProvider) == DbType.MySql)
                {
                    strSQL =
            @"select
	                            A.XMID,
	                            A.XMVER,
	                            A.XMMC,
	                            A.XXMB,
	                            IA.CONNECTION CONA,
	                            A.SQLA,
	                            IA.DBTYPE DBTYPEA,
	                            IB.CONNECTION CONB,
	                            A.SQLB,
	                            IB.DBTYPE DBTYPEB,
	                            IC.CONNECTION CONC,
	                            IC.DBTYPE DBTYPEC,
	                            A.STATUS,
	                            DATE_FORMAT(IFNULL(A.LAST_EXEC_TIME,
	                            SYSDATE()),'%Y-%m-%d %H:%i:%s') LASTEXECTIME,
                                IFNULL(A.MAX_EXEC_TIMES,1) MAX_EXEC_TIMES
                            from
	                            BFCHECKDEF A
                            LEFT JOIN BFDATASOURCEDEF IA ON
	                            A.cona = IA.id
                            LEFT JOIN BFDATASOURCEDEF IB ON
	                            A.conb = IB.id
                            LEFT JOIN BFDATASOURCEDEF IC ON
	                            A.conc = IC.id
                            WHERE
	                            A.STATUS = 1
	                            AND A.LX = 0
	                            AND
	                            (case
		                            A.ZXLX WHEN 0 THEN ADDDATE(sysdate(), INTERVAL -1 * IFNULL(A.JGSJ,
		                            1) SECOND)
		                            WHEN 1 THEN ADDDATE(sysdate(), INTERVAL -1 * IFNULL(A.JGSJ,
		                            1) MINUTE)
		                            WHEN 2 THEN ADDDATE(sysdate(), INTERVAL -1 * IFNULL(A.JGSJ,
		                            1) HOUR)
		                            WHEN 3 THEN ADDDATE(sysdate(), INTERVAL -1 * IFNULL(A.JGSJ,
		                            1) DAY)
		                            WHEN 4 THEN ADDDATE(sysdate(),
		                            INTERVAL -1 * IFNULL(A.JGSJ,
		                            1) MONTH)
		                            WHEN 5 THEN ADDDATE(sysdate(),
		                            INTERVAL -3 * IFNULL(A.JGSJ,
		                            1) MONTH)
	                            END)
                                 >(IFNULL(A.LAST_EXEC_TIME,
	                            ADDDATE(sysdate(), INTERVAL -1 DAY)))";
                }

                // The definitions come from this manager's own DataProvider. Each row's source,
                // reference and result connections come from the joined BFDATASOURCEDEF rows.
                DataTable checkDataTable = DataProvider.ExecuteTable(strSQL);
                // The timeout is in milliseconds: 600000 is ten minutes per definition.
                int timeOut = 600000;

                // Here rmsg is left untouched.
                if (checkDataTable == null)
                {
                    return false;
                }
                
                // Definitions run concurrently, and each iteration blocks on its own task. Every
                // per-definition list and provider is created inside the task, so no collection is
                // shared between iterations.
                Parallel.ForEach(checkDataTable.AsEnumerable(), item =>
                {
                    // Each definition gets its own token source. It is cancelled only when the
                    // wait times out.
                    CancellationTokenSource cts = new CancellationTokenSource();
                    CancellationToken token = cts.Token;
                    // The row is passed as the task state and cast back to DataRow inside the
                    // task.
                    Task<bool> task = Task.Factory.StartNew<bool>((dataRow) =>
                    {
                        string errors = string.Empty;
                        DataRow rr = (DataRow)dataRow;
                        //预警源数据查询
                        IDataProvider dataProvider = null;
                        IDataProvider dataProviderSource = null;
                        // Connection A (CONA/DBTYPEA) is the warning source that SQLA runs
                        // against. The remaining fields are fixed values.
                        ConfigInfo dbconfigInfo = new ConfigInfo
                        {
                            appKey = "",
                            companyCode = "",
                            CONN_STR = rr["CONA"].ToString(),
                            DB_TYPE = rr["DBTYPEA"].ToString(),
                            ID = "420",
                            MC = "",
                            PWD = "",
                        };
                        dataProvider = BaseClass.GetDataproviderNew(dbconfigInfo);
                        // Inside this task, this provider handles the item lookup, the batch log
                        // insert and the last-exec update, rather than the shared DataProvider.
                        IDataProvider dataProvider_bfv10 = InitNewDataProvider();
                        {
                            // :LASTEXECTIME is replaced as plain text with the 'YYYY-MM-DD
                            // HH24:MI:SS' string, so SQLA must add its own quotes or conversion
                            // around it. The query is read page by page through
                            // GetDataTableIndexOfSQL. An empty SQLA gives null.
                            DataTable dtCheck = GetDataTableIndexOfSQL(dataProvider, rr["SQLA"].ToString().Replace(":LASTEXECTIME", rr["LASTEXECTIME"].ToString()));
                            // With no rows, the last-exec time is still advanced, so the
                            // definition waits for its next interval instead of being retried on
                            // every run.
                            if (dtCheck == null
                                || !(dtCheck.Rows.Count > 0))
                            {
                                UpdateLastExecTime(dataProvider_bfv10, rr["XMID"].ToString());
                                return true;
                            }

                            // Loads the channel items of this definition, each with its send-user
                            // data source, its user query and the APPKEY of its channel.
                            string strSql2 = @"select A.XMID,A.CHANNELID,A.TEMPLATEID,A.SENDUSERS,A.SENDUSERSQL,B.CONNECTION,B.DBTYPE,C.APPKEY from BFCHECKDEFITEM A LEFT JOIN BFDATASOURCEDEF B ON B.ID=A.SENDUSERCON LEFT JOIN MESSAGECHANNEL C ON C.ID=A.CHANNELID WHERE A.XMID=" + rr["XMID"].ToString();
                            DataTable channels = dataProvider_bfv10.ExecuteTable(strSql2);

                            // The thread id goes into LOGID. A LOGID is a 17-digit timestamp, then
                            // the thread id padded to 5, then la.Count padded to 8. Example:
                            // thread 12 adding its third record gives ...00012 followed by
                            // 00000002. la.Count grows with every add, so ids in one batch differ
                            // even within the same millisecond.
                            string strMsgID = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
                            string fsLogIDMd5 = string.Empty;
                            // Collects every record for this definition so they are inserted in
                            // one batch after all rows.
                            List<BFV10_WARNING_LOGInfo> la = new List<BFV10_WARNING_LOGInfo>();
                            int iNow = 0;

                            // Each source row produces one message text, which is then multiplied
                            // over channels and recipients.
                            foreach (DataRow dr in dtCheck.Rows)
                            {
                                // Every [COLUMN] placeholder is replaced by that column's value.
                                // Example: "Store [FDBH] short [QTY]" with FDBH=01 and QTY=5 gives
                                // "Store 01 short 5". SENDUSERS and CHANNELAPPKEY columns are read
                                // as well and still take part in the replacement.
                                string msgtemplet = rr["XXMB"].ToString();
                                string fsUser = "";
                                string appkey = "";
                                foreach (DataColumn dc in dtCheck.Columns)
                                {
                                    if (dc.ColumnName == "SENDUSERS")
                                    {
                                        fsUser = dr[dc.ColumnName].ToString();
                                    }

                                    if (dc.ColumnName == "CHANNELAPPKEY")
                                    {
                                        appkey = dr[dc.ColumnName].ToString();
                                    }

                                    msgtemplet = msgtemplet.Replace("[" + dc.ColumnName + "]", dr[dc.ColumnName].ToString());
                                }
                                // An empty template is replaced by a fixed text, so LOG_CONTENT is
                                // never empty.
                                if (string.IsNullOrEmpty(msgtemplet))
                                    msgtemplet = "请定义消息模板";

                                // A failure here is logged and the loop moves on to the next row.
                                // Records already added for this row stay in la.
                                try
                                {
                                    foreach (DataRow drC in channels.Rows)
                                    {
                                        // If the row supplied CHANNELAPPKEY, only channels with
                                        // that APPKEY get records. An empty value lets every
                                        // channel through.
                                        if (!string.IsNullOrEmpty(appkey)
                                            && appkey != drC["APPKEY"].ToString())
                                        {
                                            continue;
                                        }

                                        // For each channel, a row can produce records from up to
                                        // three recipient sources: the row's SENDUSERS column, the
                                        // users returned by SENDUSERSQL, and the item's fixed
                                        // SENDUSERS.
                                        if (!string.IsNullOrEmpty(fsUser))
                                        {
                                            // The hash covers the item's XMID, the user and the
                                            // final text. The same message to the same user under
                                            // the same definition always gives the same
                                            // LOG_CONTENT_MD5.
                                            fsLogIDMd5 = Security.GetMD5(drC["XMID"].ToString() + fsUser + msgtemplet, "utf-8");
                                            la.Add(new BFV10_WARNING_LOGInfo()
                                            {
                                                LOGID = DateTime.Now.ToString("yyyyMMddHHmmssfff") +
                                                strMsgID.PadLeft(5, '0') +
                                                la.Count.ToString().PadLeft(8, '0'),
                                                ID = rr["XMID"].ToString(),
                                                SYSID = "0",
                                                DJSJ = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                LOG_CONTENT = msgtemplet,
                                                LOG_CONTENT_MD5 = fsLogIDMd5,
                                                CHANNELID = drC["CHANNELID"].ToString(),
                                                TEMPLATEID = drC["TEMPLATEID"].ToString(),
                                                SENDUSERS = fsUser,
                                                STATUS = "0"
                                            });
                                        }

                                        // The user query runs only when the item has both a
                                        // data-source connection and SENDUSERSQL.
                                        if (!string.IsNullOrEmpty(drC["CONNECTION"].ToString())
                                            && !string.IsNullOrEmpty(drC["SENDUSERSQL"].ToString()))
                                        {
                                            ConfigInfo dbconfigInfoC = new ConfigInfo
                                            {
                                                appKey = "",
                                                companyCode = "",
                                                CONN_STR = drC["CONNECTION"].ToString(),
                                                DB_TYPE = drC["DBTYPE"].ToString(),
                                                ID = "420",
                                                MC = "",
                                                PWD = "",
                                            };
                                            // A new provider is built for every qualifying channel
                                            // of every source row.
                                            dataProviderSource = BaseClass.GetDataproviderNew(dbconfigInfoC);

                                            DataTable userSendList =
                                                dataProviderSource.ExecuteTable(drC["SENDUSERSQL"].ToString());
                                            // The first column of each returned row is taken as
                                            // one user, and each user gets one record.
                                            foreach (DataRow drCU in userSendList.Rows)
                                            {
                                                string fsUserC = drCU[0].ToString();
                                                fsLogIDMd5 = Security.GetMD5(drC["XMID"].ToString() + fsUserC + msgtemplet, "utf-8");
                                                la.Add(new BFV10_WARNING_LOGInfo()
                                                {
                                                    LOGID = DateTime.Now.ToString("yyyyMMddHHmmssfff") +
                                                          strMsgID.PadLeft(5, '0') +
                                                          la.Count.ToString().PadLeft(8, '0'),
                                                    ID = rr["XMID"].ToString(),
                                                    SYSID = "0",
                                                    DJSJ = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                    LOG_CONTENT = msgtemplet,
                                                    LOG_CONTENT_MD5 = fsLogIDMd5,
                                                    CHANNELID = drC["CHANNELID"].ToString(),
                                                    TEMPLATEID = drC["TEMPLATEID"].ToString(),
                                                    SENDUSERS = fsUserC,
                                                    STATUS = "0"
                                                });
                                            }
                                        }

                                        // The item's own SENDUSERS value is used as a single
                                        // recipient string.
                                        if (!string.IsNullOrEmpty(drC["SENDUSERS"].ToString()))
                                        {
                                            string fsUserC = drC["SENDUSERS"].ToString();
                                            fsLogIDMd5 = Security.GetMD5(drC["XMID"].ToString() + fsUserC + msgtemplet, "utf-8");
                                            la.Add(new BFV10_WARNING_LOGInfo()
                                            {
                                                LOGID = DateTime.Now.ToString("yyyyMMddHHmmssfff") +
                                                strMsgID.PadLeft(5, '0') +
                                                la.Count.ToString().PadLeft(8, '0'),
                                                ID = rr["XMID"].ToString(),
                                                SYSID = "0",
                                                DJSJ = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                LOG_CONTENT = msgtemplet,
                                                LOG_CONTENT_MD5 = fsLogIDMd5,
                                                CHANNELID = drC["CHANNELID"].ToString(),
                                                TEMPLATEID = drC["TEMPLATEID"].ToString(),
                                                SENDUSERS = fsUserC,
                                                STATUS = "0"
                                            });
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The row is logged and skipped, and processing continues with
                                    // the next source row.
                                    warningInfo.Error("BFV10预警信息生成失败", ex);
                                }

                                iNow++;
                            }

                            try
                            {
                                // With nothing generated, no insert happens, but the last-exec
                                // time is still updated.
                                if (la.Count > 0)
                                {
                                    InitWaringLog(dataProvider_bfv10, la);
                                }

                                UpdateLastExecTime(dataProvider_bfv10, rr["XMID"].ToString());
                                return true;
                            }
                            catch (Exception ex)
                            {
                                // On a failed insert the method returns false before
                                // UpdateLastExecTime, so LAST_EXEC_TIME stays unchanged and the
                                // definition is picked again on the next run.
                                warningInfo.Error("BFV10预警信息批量插入失败", ex);
                                return false;

                            }
                        }
                    }, item, token);
                    // Wait returns false once the timeout passes. If the task faulted within the
                    // time, Wait throws instead.
                    task.Wait(timeOut);
                    if (!task.IsCompleted)
                    {
                        var errors = string.Empty;
                        // Cancelling only signals the token. The iteration then ends and the loop
                        // moves on.
                        cts.Cancel();
                    }
                    else if (task.Result == false)
                    {

                    }
                });
            }
            catch (Exception e)
            {
                // The error is logged, and its message is returned through rmsg.
                warningInfo.Error("BFV10预警推送失败", e);
                rmsg = e.Message;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Counts rSQL's rows with a wrapping count query, then fetches pages of 50000 from index 0
        /// and merges them into one table. Example: 120000 rows gives pages 0, 1 and 2, because
        /// 150000 ends the loop, so three fetches. Empty SQL returns null. A count of zero returns
        /// an empty table with no columns, and callers treat it as no data through Rows.Count.
        /// </summary>
        public DataTable GetDataTableIndexOfSQL(IDataProvider dataProvider, string rSQL)
        {
            DataTable returnDt = new DataTable();
            if (string.IsNullOrEmpty(rSQL))
            {
                return null;
            }

            int iPageSize = 50000;
            int iPageIndex = 0;
            string strSQL = "select count(1) from (" + rSQL + ") tmp";
            System.Data.DataTable checkDetailT = dataProvider.ExecuteTable(strSQL);
            if (checkDetailT == null
                || checkDetailT.Rows.Count < 0) return null;
            // The count is parsed from its text form, so a non-integer or out-of-range value
            // throws.
            int iAllCount = int.Parse(checkDetailT.Rows[0][0].ToString());
            while ((iPageIndex * iPageSize) < iAllCount)
            {
                // Each call asks the provider for page iPageIndex of size iPageSize. Merge appends
                // the page's rows, and the first page also supplies the columns.
                DataTable detailT = dataProvider.ExecuteTable(iPageSize, iPageIndex, rSQL, null);
                returnDt.Merge(detailT);
                iPageIndex++;
            }
            return returnDt;
        }

        /// <summary>
        /// Runs AutoCheck on a fresh instance. Any exception becomes false, with its message in
        /// rMsg and an entry in bfLog.
        /// </summary>
        public static bool S_AutoCheck(ref string rMsg)
        {
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoCheck(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Handles LX=1 definitions sequentially. A (CONA) gives the values to check, B (CONB) the
        /// reference values, and C (CONC) receives the BFDATACHECK rows and the warning logs.
        /// Failures inside a definition are logged and skip it. Errors in the definition query
        /// itself are not caught here. When it returns normally it returns true.
        /// </summary>
        public bool AutoCheck(ref string rmsg)
        {
            bool result = true;

            // Due when never run, or when LAST_EXEC_TIME plus JGSJ, added by the AddSeconds
            // helper, is earlier than the current time from the SYSDATE helper, both built for the
            // main database type.
            string strSQL = @"select A.XMID,A.XMVER,A.XMMC,A.XMMS,A.XXMB,IA.CONNECTION CONA,A.SQLA,IA.DBTYPE DBTYPEA,IB.CONNECTION CONB,A.SQLB,IB.DBTYPE DBTYPEB,IC.CONNECTION CONC,IC.DBTYPE DBTYPEC,A.STATUS from BFCHECKDEF A LEFT JOIN BFDATASOURCEDEF IA ON A.cona=IA.id LEFT JOIN BFDATASOURCEDEF IB ON A.conb=IB.id LEFT JOIN BFDATASOURCEDEF IC ON A.conc=IC.id WHERE A.STATUS=1 AND A.LX=1 AND ((A.LAST_EXEC_TIME IS NULL) OR (" + AddSeconds(DataProvider, "A.LAST_EXEC_TIME", "A.JGSJ") + " < " + SYSDATE(DataProvider) + "))";
            DataTable checkDataTable = DataProvider.ExecuteTable(strSQL);
            foreach (DataRow rr in checkDataTable.Rows)
            {
                // An exception anywhere below skips the rest of this definition and its
                // UpdateLastExecTime, so the definition is retried on the next run.
                try
                {
                    IDataProvider dataProviderA = null;
                    IDataProvider dataProviderB = null;
                    IDataProvider dataProviderC = null;

                    //预警源数据查询
                    ConfigInfo dbconfigInfoA = new ConfigInfo
                    {
                        appKey = "",
                        companyCode = "",
                        CONN_STR = rr["CONA"].ToString(),
                        DB_TYPE = rr["DBTYPEA"].ToString(),
                        ID = "420",
                        MC = "",
                        PWD = "",
                    };

                    ConfigInfo dbconfigInfoB = new ConfigInfo
                    {
                        appKey = "",
                        companyCode = "",
                        CONN_STR = rr["CONB"].ToString(),
                        DB_TYPE = rr["DBTYPEB"].ToString(),
                        ID = "420",
                        MC = "",
                        PWD = "",
                    };

                    ConfigInfo dbconfigInfoC = new ConfigInfo
                    {
                        appKey = "",
                        companyCode = "",
                        CONN_STR = rr["CONC"].ToString(),
                        DB_TYPE = rr["DBTYPEC"].ToString(),
                        ID = "420",
                        MC = "",
                        PWD = "",
                    };

                    dataProviderA = BaseClass.GetDataproviderNew(dbconfigInfoA);
                    dataProviderB = BaseClass.GetDataproviderNew(dbconfigInfoB);
                    dataProviderC = BaseClass.GetDataproviderNew(dbconfigInfoC);
                    // SQLA and SQLB run directly, without paging.
                    System.Data.DataTable dtA = dataProviderA.ExecuteTable(rr["SQLA"].ToString());
                    System.Data.DataTable dtB = dataProviderB.ExecuteTable(rr["SQLB"].ToString());
                    Int32 iK = 0;
                    System.Data.DataColumnCollection columns = dtA.Columns;

                    // Columns run in the outer loop and rows in the inner loop. FDBH, GHDW,
                    // GROUPNAME, GROUPTITLE and RQ identify a row and are never compared. Each
                    // other column of A is compared for every row.
                    foreach (DataColumn dc in columns)
                    {
                        if ((dc.ColumnName == "FDBH")
                            || (dc.ColumnName == "GHDW")
                            || (dc.ColumnName == "GROUPNAME")
                            || (dc.ColumnName == "GROUPTITLE")
                            || dc.ColumnName == "RQ")
                        {
                            continue;
                        }

                        foreach (DataRow drA in dtA.Rows)
                        {
                            // Key values default to "-1" for FDBH and GHDW, today's yyyy-MM-dd for
                            // RQ, and empty for the group fields when A lacks the column.
                            string fdbh = "-1";
                            if (dtA.Columns.Contains("FDBH"))
                                fdbh = drA["FDBH"].ToString();

                            string ghdw = "-1";
                            if (dtA.Columns.Contains("GHDW"))
                                ghdw = drA["GHDW"].ToString();

                            string rq = System.DateTime.Now.ToString("yyyy-MM-dd");
                            if (dtA.Columns.Contains("RQ"))
                                rq = drA["RQ"].ToString();

                            string groupName = "";
                            if (dtA.Columns.Contains("GROUPNAME"))
                                groupName = drA["GROUPNAME"].ToString();

                            string groupInfo = "";
                            if (dtA.Columns.Contains("GROUPTITLE"))
                                groupInfo = drA["GROUPTITLE"].ToString();

                            string dataA = drA[dc.ColumnName].ToString();

                            // The B filter uses only the key columns that B actually has. Values
                            // have quotes doubled for the Select expression, so A'B becomes
                            // 'A''B'. GROUPTITLE never takes part in matching.
                            string fdbhEx = "";
                            if (dtB.Columns.Contains("FDBH"))
                                fdbhEx = " AND FDBH='" + EscapeSqlText(fdbh) + "'";

                            string ghdwEx = "";
                            if (dtB.Columns.Contains("GHDW"))
                                ghdwEx = " AND GHDW='" + EscapeSqlText(ghdw) + "'";

                            string rqEx = "";
                            if (dtB.Columns.Contains("RQ"))
                                rqEx = " AND RQ='" + EscapeSqlText(rq) + "'";

                            string groupEx = "";
                            if (dtB.Columns.Contains("GROUPNAME"))
                                groupEx = " AND GROUPNAME='" + EscapeSqlText(groupName) + "'";

                            //验证
                            DataRow[] drBs =
                                dtB.Select("1=1 " + rqEx + fdbhEx + ghdwEx + groupEx);
                            // dataB stays empty when no B row matches or B lacks this column. The
                            // comparison is on ToString text, so "5" and "5.00" count as
                            // different.
                            string dataB = "";
                            if (drBs.Length != 0)
                            {
                                if (dtB.Columns.Contains(dc.ColumnName))
                                {
                                    dataB = drBs[0][dc.ColumnName].ToString();
                                }
                            }

                            // 1 marks a match and 0 a mismatch. Only a mismatch produces warnings.
                            string status = "0";
                            if (dataA == dataB)
                                status = "1";

                            else
                            {
                                //推送预警信息
                                try
                                {
                                    // Recipients are read from the main DataProvider again for
                                    // every mismatch.
                                    string strSql2 = @"select A.XMID,A.SENDTYPE,A.SENDUSERS from BFCHECKDEFITEM A WHERE A.XMID=" + rr["XMID"].ToString();
                                    DataTable cct = DataProvider.ExecuteTable(strSql2);
                                    System.Net.WebClient wc = new WebClient();
                                    wc.Headers.Add("Content-Type", "application/json");
                                    // Only WebException is caught here and in the enclosing try.
                                    // Any other exception reaches the per-definition catch and
                                    // skips the rest of this definition.
                                    try
                                    {
                                        // Only fixed placeholders are filled. Example: "[XMMC]
                                        // [NAME]: [DATAA] vs [DATAB]" with column QTY, A=10 and
                                        // B=8 gives "<XMMC> QTY: 10 vs 8". [GROUPNAME] is replaced
                                        // only when A has that column.
                                        string message = rr["XXMB"].ToString();
                                        message = message.Replace("[RQ]", rq);
                                        message = message.Replace("[XMMC]", rr["XMMC"].ToString());
                                        if (dtA.Columns.Contains("GROUPNAME"))
                                            message = message.Replace("[GROUPNAME]", drA["GROUPNAME"].ToString());
                                        message = message.Replace("[NAME]", dc.ColumnName);
                                        message = message.Replace("[DATAA]", dataA);
                                        message = message.Replace("[DATAB]", dataB);
                                        if (string.IsNullOrEmpty(message))
                                            message = "请定义消息模板";

                                        // One log record per item is written straight to
                                        // connection C through the single-record InitWaringLog.
                                        // Its hash covers SENDTYPE, SENDUSERS and the message.
                                        foreach (DataRow drC in cct.Rows)
                                        {
                                            string fsLogIDMd5 = Security.GetMD5(drC["SENDTYPE"].ToString() + drC["SENDUSERS"].ToString() + message, "utf-8");

                                            InitWaringLog(dataProviderC, new BFV10_WARNING_LOGInfo()
                                            {
                                                LOGID = GenerateTimestampId(),
                                                ID = rr["XMID"].ToString(),
                                                SYSID = "0",
                                                DJSJ = System.DateTime.Now.ToString(),
                                                LOG_CONTENT = message,
                                                LOG_CONTENT_MD5 = fsLogIDMd5,
                                                SENDTYPE = drC["SENDTYPE"].ToString(),
                                                SENDUSERS = drC["SENDUSERS"].ToString(),
                                                STATUS = "0"
                                            }
                                            );
                                        }
                                    }
                                    catch (WebException ex)
                                    {
                                        warningInfo.Error("BFV10预警信息生成失败", ex);
                                    }
                                }
                                catch (WebException ex)
                                {
                                    warningInfo.Error("BFV10预警推送失败", ex);
                                }

                            }

                            //记录预警数据
                            string sql = "SELECT NVL(MAX(INX),0) FROM BFDATACHECK WHERE XMID=" + rr["XMID"].ToString() + " AND RQ=TO_DATE('" + EscapeSqlText(rq) + "','YYYY-MM-DD')";
                            DataTable dtMaxInx = dataProviderC.ExecuteTable(sql, null);
                            int maxInx = 1;
                            // maxInx stays 1 when the query returns null or no rows.
                            if (dtMaxInx != null && dtMaxInx.Rows.Count > 0) maxInx = Convert.ToInt32(dtMaxInx.Rows[0][0].ToString()) + 1;
                            // Every compared cell is recorded, match or not, with its keys, both
                            // values, the status and the column name. The exec time comes from the
                            // SYSDATE helper for C's database type.
                            string insert = "INSERT INTO BFDATACHECK(RQ,INX,XMID,FDBH,GHDW,DATAA,DATAB,STATUS,NAME,EXECTIME,GROUPNAME,GROUPTITLE) VALUES(";
                            insert = insert + "TO_DATE('" + EscapeSqlText(rq) + "','YYYY-MM-DD')," + maxInx.ToString() + "," + rr["XMID"].ToString() + ",'" + EscapeSqlText(fdbh) + "','" + EscapeSqlText(ghdw) + "'";
                            insert = insert + ",'" + EscapeSqlText(dataA) + "','" + EscapeSqlText(dataB) + "'," + status + ",'" + EscapeSqlText(dc.ColumnName) + "'," + SYSDATE(dataProviderC) + ",'" + EscapeSqlText(groupName) + "','" + EscapeSqlText(groupInfo) + "')";
                            dataProviderC.ExecuteNonQuery(insert, null);

                            iK++;
                        }
                    }
                    // This runs only after every column and row of the definition has been
                    // processed without an escaping exception.
                    UpdateLastExecTime(DataProvider, rr["XMID"].ToString());
                }
                catch (Exception ex)
                {
                    bfLog.Error(ex);
                    continue;
                }
            }

            return result;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a single-quoted SQL or DataTable.Select
        /// literal: it's becomes it''s. Null stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs WarningMessage on a fresh instance and turns exceptions into false plus rMsg.
        /// </summary>
        public static bool S_WarningMessage(ref string rMsg)
        {
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.WarningMessage(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;
            }
        }


        /// <summary>
        /// Processes LX=0 definitions in parallel like WarningMessageNew, with some differences. It
        /// uses the seconds-based due rule of AutoCheck and a 10-second wait. SQLA runs unpaged,
        /// with no :LASTEXECTIME substitution. Each log record is written straight to connection C,
        /// with recipients from the items' SENDTYPE/SENDUSERS. A task fault surfaces through Wait
        /// and ends the loop in the outer catch.
        /// </summary>
        public bool WarningMessage(ref string rmsg)
        {
            bool result = true;
            try
            {
                string strSQL = "select A.XMID,A.XMVER,A.XMMC,A.XXMB,IA.CONNECTION CONA,A.SQLA,IA.DBTYPE DBTYPEA,IB.CONNECTION CONB,A.SQLB,IB.DBTYPE DBTYPEB,IC.CONNECTION CONC,IC.DBTYPE DBTYPEC,A.STATUS from BFCHECKDEF A LEFT JOIN BFDATASOURCEDEF IA ON A.cona=IA.id LEFT JOIN BFDATASOURCEDEF IB ON A.conb=IB.id LEFT JOIN BFDATASOURCEDEF IC ON A.conc=IC.id WHERE A.STATUS=1 AND A.LX=0 AND ((A.LAST_EXEC_TIME IS NULL) OR (" + AddSeconds(DataProvider, "A.LAST_EXEC_TIME", "A.JGSJ") + " < " + SYSDATE(DataProvider) + "))";
                DataTable checkDataTable = DataProvider.ExecuteTable(strSQL);
                // 10000 ms is ten seconds per definition.
                int timeOut = 10000;

                if (checkDataTable == null)
                {
                    return false;
                }

                Parallel.ForEach(checkDataTable.AsEnumerable(), item =>
                {
                    CancellationTokenSource cts = new CancellationTokenSource();
                    CancellationToken token = cts.Token;
                    Task<bool> task = Task.Factory.StartNew<bool>((dataRow) =>
                    {
                        string errors = string.Empty;
                        DataRow rr = (DataRow)dataRow;
                        //预警源数据查询
                        IDataProvider dataProvider = null;
                        IDataProvider dataProviderC = null;

                        // Connection A runs SQLA, and connection C receives the log records.
                        ConfigInfo dbconfigInfo = new ConfigInfo
                        {
                            appKey = "",
                            companyCode = "",
                            CONN_STR = rr["CONA"].ToString(),
                            DB_TYPE = rr["DBTYPEA"].ToString(),
                            ID = "420",
                            MC = "",
                            PWD = "",
                        };

                        ConfigInfo dbconfigInfoC = new ConfigInfo
                        {
                            appKey = "",
                            companyCode = "",
                            CONN_STR = rr["CONC"].ToString(),
                            DB_TYPE = rr["DBTYPEC"].ToString(),
                            ID = "420",
                            MC = "",
                            PWD = "",
                        };

                        dataProvider = BaseClass.GetDataproviderNew(dbconfigInfo);
                        dataProviderC = BaseClass.GetDataproviderNew(dbconfigInfoC);
                        System.Data.DataTable dtA = dataProvider.ExecuteTable(rr["SQLA"].ToString());

                        // With no rows, the last-exec time is still advanced and nothing is
                        // logged.
                        if (dtA == null
                            || !(dtA.Rows.Count > 0))
                        {
                            UpdateLastExecTime(DataProvider, rr["XMID"].ToString());
                            return true;
                        }

                        // Items are read once per definition from the main DataProvider and reused
                        // for every source row.
                        string strSql2 = @"select A.XMID,A.SENDTYPE,A.SENDUSERS from BFCHECKDEFITEM A WHERE A.XMID=" + rr["XMID"].ToString();
                        DataTable cct = DataProvider.ExecuteTable(strSql2);
                        string fsLogIDMd5 = string.Empty;
                        foreach (DataRow drA in dtA.Rows)
                        {
                            System.Net.WebClient wc = new WebClient();
                            wc.Headers.Add("Content-Type", "application/json");
                            string message = rr["XXMB"].ToString();
                            // Every [COLUMN] placeholder is replaced by the row's value for that
                            // column.
                            foreach (DataColumn dc in dtA.Columns)
                            {
                                message = message.Replace("[" + dc.ColumnName + "]", drA[dc.ColumnName].ToString());
                            }
                            if (string.IsNullOrEmpty(message))
                                message = "请定义消息模板";

                            // A failure while writing one row's logs is logged, and the loop
                            // continues with the next source row.
                            try
                            {
                                foreach (DataRow drC in cct.Rows)
                                {
                                    fsLogIDMd5 = Security.GetMD5(drC["SENDTYPE"].ToString() + drC["SENDUSERS"].ToString() + message, "utf-8");
                                    InitWaringLog(dataProviderC, new BFV10_WARNING_LOGInfo()
                                    {
                                        LOGID = GenerateTimestampId(),
                                        ID = rr["XMID"].ToString(),
                                        SYSID = "0",
                                        DJSJ = System.DateTime.Now.ToString(),
                                        LOG_CONTENT = message,
                                        LOG_CONTENT_MD5 = fsLogIDMd5,
                                        SENDTYPE = drC["SENDTYPE"].ToString(),
                                        SENDUSERS = drC["SENDUSERS"].ToString(),
                                        STATUS = "0"
                                    }
                                    );
                                }
                            }
                            catch (Exception ex)
                            {
                                warningInfo.Error("BFV10预警信息生成失败", ex);
                            }
                        }

                        // This runs after all rows, on the DataProvider shared by every parallel
                        // task.
                        UpdateLastExecTime(DataProvider, rr["XMID"].ToString());
                        return true;

                    }, item, token);
                    task.Wait(timeOut);
                    if (!task.IsCompleted)
                    {
                        var errors = string.Empty;
                        cts.Cancel();
                    }
                });
            }
            catch (Exception ex)
            {
                warningInfo.Error("BFV10预警推送失败", ex);
                rmsg = ex.Message;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Measures the elapsed milliseconds of one send run and logs them with rMsg. The timing is
        /// logged only when no exception occurs. An exception instead gives false, with its message
        /// in rMsg.
        /// </summary>
        public static bool S_AutoSendBfv10WarningLogMessage(ref string rMsg)
        {
            DateTime start = DateTime.Now;
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                bool result = autoServiceManager._AutoSendBfv10WarningLogMessage(ref rMsg);

                double diff = (DateTime.Now - start).TotalMilliseconds;
                bfLog.Info("BFV10预警推送执行时间", diff, rMsg);
                return result;
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;
            }
        }
    }
}
