/*
 * Runs two scheduled jobs on a partial AutoServiceManager: a daily per-channel order summary for
 * yesterday across the listed companies, and an automatic step in the approval flow. The summary
 * job reads each company's connection, runs aggregates on that company's database and inserts the
 * results into BI_SHDDHZR through the manager's own provider. The approval job picks finished step
 * items whose next step has LCLX 7 and builds a request body for each. It sends the body to the
 * platform configured in BFSYS_APPS and, when exactly one follow-up candidate exists, saves an
 * automatic approval with SaveSPJGWindows. The save inserts a ZS_DJSPITEM row and, by the step
 * type, clears and rewrites DJZT and CLZT rows with Dec/IncDJZTCount.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BFLogFactory;

namespace lorlatro.AutoManager
{
    public partial class AutoServiceManager:ManagerBase
    {
        #region v10.22.6

        /// <summary>
        /// 自动送货单返回
        /// </summary>
        public static bool S_AutoSHDDHZR(ref string rmsg)
        { 
            // Static entry point that builds a fresh manager for each run. Any exception that
            // escapes AutoSHDDHZR is turned into rmsg, logged and reported as false.
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoSHDDHZR(ref rmsg);
            }
            catch (Exception e)
            {
                rmsg = e.Message;
                bfLog.Error(e);
                return false;
            } 
        }

        /// <summary>
        /// Always returns true once the company query succeeds. A failure inside one company is
        /// logged and skipped, so one bad connection does not stop the other companies.
        /// </summary>
        public bool AutoSHDDHZR(ref string rmsg)
        {
            bool ret = true;
            // Lists every company with an APPTYPE 1 app that has no BI_SHDDHZR row for yesterday
            // yet. A company that already has at least one row for that day is left out, so
            // running again on the same day does not insert it again.
            string sql = @"SELECT A.COMPANY AS COMPANY_CODE,A.DBTYPE,A.CONNECTION,C.APPKEY
                            FROM LOGIN_COMPANY A,LOGIN_USER B,APPLIST C 
                            WHERE A.COMPANY=B.COMPANY
                            AND B.ID=C.USERID
                            AND C.APPTYPE=1 AND NOT EXISTS (SELECT 1 FROM bi_shddhzr WHERE COMPANY_CODE=A.COMPANY AND TRUNC(RQ)=TRUNC('" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "'))";

            // Company list comes from the manager's main database; the per-company work below uses
            // a separate provider.
            DataTable dt = DataProvider.ExecuteTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                // Per-company try: an exception here skips only the rest of this company's
                // channels.
                try {

                    DataProvider.IDataProvider provider = null;
                    ConfigInfo configInfo = new ConfigInfo();
                    configInfo.appKey = "";
                    configInfo.companyCode = "";
                    // Only the connection string, database type and fixed ID are taken from the
                    // row; the key, company code, name and password are set empty.
                    configInfo.CONN_STR =dr["CONNECTION"].ToString();
                    configInfo.DB_TYPE = dr["DBTYPE"].ToString();
                    configInfo.ID = "420";
                    configInfo.MC = "";
                    configInfo.PWD = "";
                    // Provider for the company's own database; the channel and order queries below
                    // run on it.
                    provider= BaseClass.GetDataproviderNew(configInfo);
                    // Only channels that appear in B2C_DHD are summed, so a channel with no orders
                    // at all gets no row.
                    string xsjesql = @"SELECT CODE,NAME FROM CHANNEL C WHERE EXISTS (SELECT 1 FROM B2C_DHD WHERE CHANNEL_CODE=C.CODE)";
                    var qdtable = provider.ExecuteTable(xsjesql);
                    foreach (DataRow cdr in qdtable.Rows)
                    {
                        // Five aggregates over yesterday's DDLX 0 orders of one channel: XSJE
                        // summed (0 when no rows, through NVL), all orders counted, and orders
                        // counted by STATUS groups (0,1,2,8), 3 and 4. {0} is filled with the
                        // channel code below.
                        sql = @"SELECT
                            (SELECT NVL(SUM(XSJE),0) FROM B2C_DHD WHERE TRUNC(DHRQ)=TRUNC(" + AddDays(provider, "-1") + @") AND DDLX=0 AND CHANNEL_CODE='{0}' ) XSJE,
                            (SELECT COUNT(1) FROM B2C_DHD WHERE TRUNC(DHRQ)=TRUNC(" + AddDays(provider, "-1") + @") AND DDLX=0 AND CHANNEL_CODE='{0}' ) DDSL,
                            (SELECT COUNT(1) FROM B2C_DHD WHERE TRUNC(DHRQ)=TRUNC(" + AddDays(provider, "-1") + @") AND DDLX=0 and STATUS IN(0,1,2,8) AND CHANNEL_CODE='{0}') WFHSL,
                            (SELECT COUNT(1) FROM B2C_DHD WHERE TRUNC(DHRQ)=TRUNC(" + AddDays(provider, "-1") + @") AND DDLX=0 and STATUS=3 AND CHANNEL_CODE='{0}') YFHSL,
                            (SELECT COUNT(1) FROM B2C_DHD WHERE TRUNC(DHRQ)=TRUNC(" + AddDays(provider, "-1") + @") AND DDLX=0 and STATUS=4 AND CHANNEL_CODE='{0}') YSHSL
                            FROM DUAL";
                        // Every {0} in the template gets the same channel code, so all five
                        // subqueries filter on one channel.
                        sql = string.Format(sql, cdr["CODE"].ToString());
                        DataTable dt2 = provider.ExecuteTable(sql);
                        // An aggregate query over DUAL gives one row, so this is the normal path.
                        if (dt2.Rows.Count >0)
                        {
                            string istsql = "INSERT INTO BI_SHDDHZR(RQ,COMPANY_CODE,XSJE,DDSL,WFHSL,YFHSL,YSHSL,CHANNEL_CODE,CHANNEL_NAME) VALUES(";
                            // RQ is written as yesterday's date string, the same value the company
                            // query checks, which is what keeps the company out of later runs that
                            // day. The numeric columns are inserted unquoted.
                            istsql += "'" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "','" + dr["COMPANY_CODE"].ToString()+"',"+ dt2.Rows[0]["XSJE"].ToString()+"," + dt2.Rows[0]["DDSL"].ToString();
                            istsql +=","+ dt2.Rows[0]["WFHSL"].ToString() + "," + dt2.Rows[0]["YFHSL"].ToString() + "," + dt2.Rows[0]["YSHSL"].ToString()+",'"+ cdr["CODE"].ToString() + "','" + cdr["NAME"].ToString() + "')";
                            // Insert goes to the main database, not the company's, next to the
                            // company list.
                            DataProvider.ExecuteNonQuery(istsql);
                        }

                    }
                }catch(Exception exp)
                {
                    // Logged only; ret stays true.
                    bfLog.Error( exp);
                }            
            }
            // Nothing in the loop changes ret.
            return ret;
        }

        /// <summary>
        /// Static entry point that times the approval run in milliseconds and logs the time with
        /// the final rMsg.
        /// </summary>
        public static bool S_AutoProcessSPLCService(ref string rMsg)
        {
            // Start time taken before the manager is created, so creation is part of the logged
            // time.
            DateTime dtStart = DateTime.Now;
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                var ret = autoServiceManager._AutoProcessSPLCService(ref rMsg);
                // Measured only on the normal path; an exception goes straight to the catch
                // without a time log.
                double dtmsUsed = (DateTime.Now - dtStart).TotalMilliseconds;
                bfLog.Info("BFV10自动调用审批流程服务执行时间", dtmsUsed, rMsg);
                return ret;
            }
            catch (Exception e)
            {
                rMsg = e.Message;
                bfLog.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Processes every pending approval item in one pass. Returns false only when the platform
        /// config is missing or an exception escapes the per-item try; rMsg then holds the last
        /// message seen.
        /// </summary>
        private bool _AutoProcessSPLCService(ref string rMsg)
        {
            rMsg = "";
            bool ret = true;
            try
            {
                // Platform address, key and secret come from the BFSYS_APPS row with this SYSID
                // and APPNAME.
                BFSYS_APPSInfo bfsysapps = new BFSYS_APPSInfo();
                bfsysapps.SYSID = "421";
                bfsysapps.APPNAME = "SPLCBFPLAT";
                var dtapp = GetBfsysAppSInfoList(bfsysapps);
                // Without that row nothing is processed; rMsg stays empty.
                if (dtapp == null || dtapp.Rows.Count == 0)
                {
                    warningInfo.Error("未定义审批流程中台地址");
                    return false;
                }
                // Only the first config row is used when several match.
                string apiUrl = dtapp.Rows[0]["APPURL"].ToString();
                string appKey=dtapp.Rows[0]["APPKEY"].ToString();
                string appSecret= dtapp.Rows[0]["APPSECRET"].ToString();

                // Pending items: finished (WCBJ 1), STATUS not 1, whose next step has LCLX 7,
                // oldest approval time first. Items that reached STATUS 1 are not picked again;
                // STATUS 2 and 3 items come back on later runs.
                string sql = @"select M.STATUS,M.JLBH,M.MSGID,D.CAPTION,M.ID,M.SEQUE,M.DM,M.SBID,M.SPGWID,M.SPR,M.SPRMC,M.SPSJ,M.SPJG,C.JGMS,M.SPYJ,M.SPLY 
             ,G.MC as SPGWMC,M.QXRMC,M.QXSJ,M.QXYY,M.NEXTID,S.LCMC NEXTLCMC,S.LCLX NEXTLCLX,S.APINAME,S.APIDATA,S.BJ_APIRESULT,M.RESULT,S.APISYSTEM,S.APIDATASQL  
             from ZS_SPLCBZ S,ZS_GWDY G,ZS_DJSPITEM M left join ZS_SPLCTJ C on (M.ID=C.ID and M.NEXTID=C.JGID)
             LEFT JOIN PROCMSGDEF D ON D.MSG_ID=M.MSGID
             where S.ID=M.NEXTID and G.ID=M.SPGWID AND M.WCBJ=1 AND M.STATUS NOT IN (1) AND S.LCLX=7 ORDER BY M.SPSJ";
                var dt = DataProvider.ExecuteTable(sql);

                Dictionary<string, int> dhm = new Dictionary<string, int>();
                List<BFV10_WARNING_LOGInfo> lstInfo = new List<BFV10_WARNING_LOGInfo>();

                foreach (DataRow dr in dt.Rows)
                {
                    string id = dr["ID"].ToString();
                    string jlbh = dr["JLBH"].ToString();
                    string msgid = dr["MSGID"].ToString();
                    string sequer = dr["SEQUE"].ToString();
                    string apiname = dr["APINAME"].ToString();
                    string apidata= dr["APIDATA"].ToString();
                    string apisystem= dr["APISYSTEM"].ToString();
                    string bj_apiresult =dr["BJ_APIRESULT"].ToString();
                    string apidatasql= dr["APIDATASQL"].ToString();
                    string status = dr["STATUS"].ToString();
                    string statustmp = "";
                    // BJ_APIRESULT "1" reuses the RESULT stored on the latest finished item that
                    // pointed to this step; any other value builds the body from the step's
                    // APIDATA template.
                    if (bj_apiresult == "1")
                    {
                        // Five-argument overload: WCBJ 1, highest SEQUE first, NEXTID equal to
                        // this item's ID, so row 0 is the latest matching item.
                        var dtother = GetZS_DJSPITEM(msgid, jlbh, "1", "DESC", id);
                        if (dtother != null && dtother.Rows.Count > 0)
                        {
                            apidata = dtother.Rows[0]["RESULT"].ToString();
                        }
                    }
                    else
                    {
                        // Items whose APISYSTEM has no system info are logged and skipped.
                        var sysinfo = GetSysteminfo(apisystem);
                        if (sysinfo == null)
                        {
                            warningInfo.Error("BFV10自动调用审批流程服务:未定义系统信息", apisystem, dr);
                            continue;
                        }

                        // This local hides the DataProvider member inside the block, so APIDATASQL
                        // runs on the external system's database.
                        DataProvider.IDataProvider DataProvider = null;
                        // The DB_TYPE text must name a DbType member; Enum.Parse throws otherwise,
                        // and since this is outside the inner try the outer catch ends the whole
                        // run.
                        DataProviderConfigInfo dataProviderConfig = new DataProviderConfigInfo(sysinfo.CONN_STR, sysinfo.MC, sysinfo.PWD,
                            (DbType)Enum.Parse(typeof(DbType), sysinfo.DB_TYPE));
                        DataProvider = BaseClass.InitProviderNew(dataProviderConfig);
                        // The :JLBH marker is replaced by the record number text before the query
                        // runs.
                        apidatasql = apidatasql.Replace(":JLBH", jlbh);
                        var dtsql = DataProvider.ExecuteTable(apidatasql);
                        if (dtsql != null && dtsql.Rows.Count > 0)
                        {
                            // Each [COLUMN] marker in APIDATA takes the value of that column in
                            // the first result row. Example: template {"no":"[BILLNO]"} with
                            // BILLNO 42 becomes {"no":"42"}. Markers with no matching column stay
                            // as they are.
                            foreach (DataColumn dw in dtsql.Columns)
                            {
                                apidata = apidata.Replace("["+dw.ColumnName+"]", dtsql.Rows[0][dw.ColumnName].ToString());
                            }
                        }
                    }

                    // No call is made when the API name or body is empty; the item keeps its
                    // status and comes back next run.
                    if (!string.IsNullOrEmpty(apiname) && !string.IsNullOrEmpty(apidata)){
                        try
                        {
                            //调用服务,处理审批
                            string outdata=ProcessBFPLATFun(apiUrl, apidata, appKey, appSecret, apiname,out rMsg);
                            // curClx "-1" is passed on to both GetSPLCWindows and SaveSPJGWindows.
                            string curClx = "-1";
                            string next_stepid = "";
                            string person_id = "";
                            string person_name = "";
                            string sply = "";

                            // SBID and DM are written as "0"; RESULT starts as the call's message
                            // and is replaced by the output on success.
                            ZS_DJSPITEMInfo upinfo = new ZS_DJSPITEMInfo();
                            upinfo.JLBH = jlbh;
                            upinfo.MSGID = msgid;
                            upinfo.ID = id;
                            upinfo.SEQUE = sequer;
                            upinfo.SBID = "0";
                            upinfo.DM = "0";
                            upinfo.RESULT = rMsg;

                            // ProcessBFPLATFun reports failure through rMsg, so an empty rMsg
                            // means the call succeeded. Since rMsg is the method's own ref
                            // parameter, the last item's message is what the caller logs.
                            if (string.IsNullOrEmpty(rMsg))
                            {
                                statustmp = "1";
                                upinfo.RESULT = outdata;

                                // Candidate follow-up steps for the record; person_id and sply are
                                // filled by the call and passed on to the save.
                                DataTable spitem = GetSPLCWindows(jlbh, msgid, curClx, ref person_id, ref sply);

                                int ctjg = 0;
                                //自动审批，一个审批人直接审批同步，多个审批人需要人工处理
                                foreach (DataRow draItem in spitem.Rows)
                                {
                                    // A row counts when TJZT is "2", or "1" (rMsg is empty on this
                                    // path). The last counted row's JGID becomes the target step.
                                    if ((draItem["TJZT"].ToString() == "1" && string.IsNullOrEmpty(rMsg)) || draItem["TJZT"].ToString() == "2")
                                    {
                                        next_stepid = draItem["JGID"].ToString();
                                        person_name = draItem["TJZT"].ToString();
                                        ctjg = ctjg + 1;
                                    }
                                }

                                bool blnPass = false;
                                string msg_save = "";
                                // Automatic approval only with exactly one candidate. Example: two
                                // rows with TJZT "1" give ctjg 2, no save, and status "2" for
                                // manual handling.
                                if (ctjg == 1)
                                {
                                    blnPass = SaveSPJGWindows(jlbh, msgid, "自动审批", next_stepid, "-1", "自动审批", "", "", "", "0", sply, person_id, curClx, ref msg_save);
                                }
                                // Status "2" covers both zero or several candidates and a save
                                // that returned false.
                                if (!blnPass)
                                {
                                    statustmp = "2";
                                }
                            }
                            else
                            {
                                // statustmp is empty here, so a failed call always gives status
                                // "3".
                                if (string.IsNullOrEmpty(statustmp))
                                {
                                    statustmp = "3";
                                }
                            }
                            // STATUS and RESULT are written back on the item's own ZS_DJSPITEM
                            // row, whatever the outcome.
                            upinfo.STATUS = statustmp;
                            UpdateDJSPITEM(upinfo);
                        }
                        catch (Exception exp)
                        {
                            // A failure for one item is logged and the loop goes on with the next.
                            warningInfo.Error("BFV10自动调用审批流程服务", dr, exp);
                        }
                    }

                }
            }
            catch (Exception exp)
            {
                // Reached for config or query failures and for the Enum.Parse case above;
                // remaining items are not processed.
                warningInfo.Error("BFV10自动调用审批流程服务",exp);
                rMsg = exp.Message;
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Builds a ZS_DJSPITEM filter from whichever arguments are non-empty. ipmsgid filters
        /// through the steps of that MSGID in ZS_SPLCBZ, wcbj is a comma list placed in an IN
        /// clause, and nextid matches NEXTID.
        /// </summary>
        public DataTable GetZS_DJSPITEM(string ipmsgid, string ipjlbh, string wcbj, string order, string nextid)
        {
            string sql = " select * from ZS_DJSPITEM ";
            sql += " where 1=1 ";
            if (!string.IsNullOrEmpty(ipjlbh))
            {
                sql += "    and JLBH=" + ipjlbh + " ";
            }
            if (!string.IsNullOrEmpty(ipmsgid))
            {
                sql += "    and ID in (select ID from ZS_SPLCBZ where MSGID=" + ipmsgid + ") ";
            }
            if (!string.IsNullOrEmpty(wcbj))
            {
                sql += "    and WCBJ IN (" + wcbj + ") ";
            }
            if (!string.IsNullOrEmpty(nextid))
            {
                sql = sql + " AND NEXTID=" + nextid;
            }
            // order is compared upper-cased, so "asc" and "desc" work; any other text sorts by
            // SEQUE ascending.
            if (order.ToUpper() == "ASC")
            {
                sql += " order by SEQUE asc ";
            }
            else if (order.ToUpper() == "DESC")
            {
                sql += " order by SEQUE desc ";
            }
            else
            {
                sql += " order by SEQUE ";
            }
            return DataProvider.ExecuteTable(sql);
        }

        /// <summary>
        /// Writes the whole info object through the DAO's Update; callers fill the key fields
        /// (JLBH, MSGID, ID, SEQUE).
        /// </summary>
        public void UpdateDJSPITEM(ZS_DJSPITEMInfo info)
        {
            DataProvider.GetDao().Update(info);
        }

        /// <summary>
        /// 保存操作数据的合法性
        /// </summary>
        private bool CheckInputSPJG(string spyj, string splc, ref string msg)
        {
            // Only splc, the target step, is checked; spyj is accepted as is. msg is set only on
            // failure.
            if (string.IsNullOrEmpty(splc))
            {
                msg = "审批流程不能为空";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns one row with the highest SEQUE for the record, or 0 when none exists, so the
        /// next item uses that value plus one.
        /// </summary>
        public DataTable GetSEQUE(string jlbh, string msgid)
        {
            string sql = "select nvl(max(SEQUE),0) as SEQUE from ZS_DJSPITEM where 1=1";
            if (!string.IsNullOrEmpty(jlbh))
            {
                sql = sql + " and JLBH = " + jlbh;
            }
            if (!string.IsNullOrEmpty(msgid))
            {
                sql = sql + " and MSGID = " + msgid;
            }
            // The ID filter limits the maximum to steps of the same MSGID in ZS_SPLCBZ.
            sql += " and ID in (select ID from ZS_SPLCBZ where 1=1";
            if (!string.IsNullOrEmpty(msgid))
            {
                sql = sql + " and MSGID = " + msgid+")";
            }
            return DataProvider.ExecuteTable(sql);
        }

        /// <summary>
        /// Inserts one finished ZS_DJSPITEM for this decision and then rebuilds the pending DJZT
        /// and CLZT rows for the target step, choosing the work by that step's LCLX. Returns false
        /// only when CheckInputSPJG fails; every other path returns true.
        /// </summary>
        public bool SaveSPJGWindows(string jlbh, string msgid, string spyj, string splc, string person_id, string person_name, string fdbh, string deptid, string jyflid, string sply, string stepid, string curlclx, string Curgwid, ref string msg)
        {          
            string gwid = "";
            string next_splc_gwid = "";

            // With an empty splc nothing is written and msg holds the reason.
            if (CheckInputSPJG(spyj, splc, ref msg))
            {
                DataTable dtseque = new DataTable();
                ZS_DJSPITEMInfo info = new ZS_DJSPITEMInfo();
                DataTable dtSphqGwItem = new DataTable();

                info.JLBH = jlbh;
                info.ID = stepid;
                info.SBID = "0";
                info.DM = "0";
                info.MSGID = msgid;
                info.SPR = person_id;
                info.SPRMC = person_name;
                info.SPSJ = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                info.WCBJ = "1";
                info.SPLY = sply;

                // SEQUE continues the record's sequence. Example: highest existing SEQUE 3 gives
                // 4; no items gives 0 + 1 = 1.
                dtseque = GetSEQUE(jlbh, msgid);
                if (dtseque.Rows.Count > 0)
                {
                    // Convert.ToInt32 throws when the SEQUE text is not a whole number.
                    info.SEQUE = (Convert.ToInt32(dtseque.Rows[0]["SEQUE"].ToString()) + 1).ToString();
                }

                if (!string.IsNullOrEmpty(spyj))
                {
                    info.SPYJ = spyj;
                }

                info.SPGWID = Curgwid;
                info.SPJG = "-1";
                info.NEXTID = splc;
                // The item is inserted before the DJZT rework, so the Hq check below already sees
                // it.
                DataProvider.GetDao().Insert(info);

                DataTable dtGwId = new DataTable();
                // LCLX and SPGWID of the target step, taken from the first table of the fallback
                // chain that has rows.
                dtGwId = Get_GwId(info.NEXTID);

                string display_jlbh;

                if (dtGwId != null && dtGwId.Rows.Count > 0)
                {

                    string gwId = "";
                    // Display number is the record number padded to eight digits: JLBH 123 gives
                    // 100000123, and dropping the first character leaves "00000123".
                    display_jlbh = Convert.ToString(Convert.ToInt64(info.JLBH) + 100000000).Substring(1);

                    //默认的下一节点为领导人，当前审批处理为领导人
                    if (dtGwId.Rows[0]["LCLX"].ToString() == ((int)DqLclx.Js).ToString())
                    {
                        // Step type Js: pending rows for the record are removed, none are added,
                        // and msg is set to "99".
                        DecDJZTCount(msgid, info.JLBH, "");
                        msg = "99";
                        return true;
                    }

                    // Step type Hq: every post of the target step gets a pending row unless it has
                    // already decided on that step.
                    if (dtGwId.Rows[0]["LCLX"].ToString() == ((int)DqLclx.Hq).ToString())
                    {
                        DecDJZTCount(msgid, info.JLBH, "");
                        // Record-specific posts from ZS_SPHQGWITEM when they exist, otherwise the
                        // step's default posts.
                        DataTable dtsplcgwitem = GetSPLCGW(info.NEXTID, "", jlbh);
                        // Items with WCBJ 1 or 3 for this record and MSGID, in the default SEQUE
                        // order.
                        DataTable dtzs_djspitem = GetZS_DJSPITEM(msgid, jlbh, "1,3", "");

                        if (dtsplcgwitem.Rows.Count > 0)
                        {
                            for (int i = 0; i < dtsplcgwitem.Rows.Count; i++)
                            {
                                bool isContinue = false;
                                next_splc_gwid = dtsplcgwitem.Rows[i]["SPGWID"].ToString();
                                if (dtzs_djspitem.Rows.Count > 0)
                                {

                                    for (int j = 0; j < dtzs_djspitem.Rows.Count; j++)
                                    {
                                        // A post counts as done when an item of that post has ID
                                        // equal to NEXTID, an SPJG other than "-1" and WCBJ 1.
                                        if (dtzs_djspitem.Rows[j]["ID"].ToString() == dtzs_djspitem.Rows[j]["NEXTID"].ToString() && dtzs_djspitem.Rows[j]["SPJG"].ToString() != "-1" && dtzs_djspitem.Rows[j]["WCBJ"].ToString() == "1" && dtzs_djspitem.Rows[j]["SPGWID"].ToString() == dtsplcgwitem.Rows[i]["SPGWID"].ToString())
                                        {
                                            isContinue = true;
                                        }
                                    }
                                }
                                if (string.IsNullOrEmpty(deptid))
                                {
                                    deptid = "0";
                                }
                                // gwid is still empty here, so the CLZT row written for each post
                                // gets CZYGRPID "0".
                                if (!isContinue)
                                {
                                    IncDJZTCount(msgid, info.JLBH, display_jlbh, person_id, gwid, next_splc_gwid, fdbh, deptid, jyflid);
                                }
                            }
                        }
                        return true;

                    }
                    // Step type Begin: pending rows are replaced by one for the step's first post.
                    if (dtGwId.Rows[0]["LCLX"].ToString() == ((int)DqLclx.Begin).ToString())
                    {
                        DataTable dtsplcgwitem = new DataTable();
                        DecDJZTCount(msgid, info.JLBH, "");
                        if (string.IsNullOrEmpty(deptid))
                        {
                            deptid = "0";
                        }
                        // Only the first SPGWID row from Get_GwId is used, even when the step has
                        // several posts.
                        IncDJZTCount(msgid, info.JLBH, display_jlbh, person_id, gwid, dtGwId.Rows[0]["SPGWID"].ToString(), fdbh, deptid, jyflid);
                        return true;
                    }

                        // Step type Bj: posts come from GetSplcBjGw, and each gets its own pending
                        // row.
                        if (dtGwId.Rows[0]["LCLX"].ToString() == ((int)DqLclx.Bj).ToString())
                    {
                        DataTable dtspByd = new DataTable();
                        DataTable dtSplcBj = new DataTable();

                        // Row 0 of IsSplc(msgid) is read without a row check, so an empty result
                        // throws.
                        dtspByd = IsSplc(msgid);
                        dtSplcBj = GetSplcBjGw(info.NEXTID, dtspByd.Rows[0]["JLBH"].ToString(), msgid, info.JLBH);
                        DecDJZTCount(msgid, info.JLBH, "");

                        // deptid is not defaulted on this path; IncDJZTCount turns an empty value
                        // into "0".
                        for (int i = 0; i < dtSplcBj.Rows.Count; i++)
                        {
                            IncDJZTCount(msgid, info.JLBH, display_jlbh, person_id, gwid, dtSplcBj.Rows[i]["SPGWID"].ToString(), fdbh, deptid, jyflid);
                        }
                        return true;
                    }
                    else
                    {
                        // Any other step type: pending rows are replaced by one for the first post
                        // of the step.
                        DecDJZTCount(msgid, info.JLBH, "");
                        if (dtGwId != null && dtGwId.Rows.Count > 0)
                        {
                            gwId = dtGwId.Rows[0]["SPGWID"].ToString();
                        }
                        if (string.IsNullOrEmpty(deptid))
                        {
                            deptid = "0";
                        }
                        IncDJZTCount(msgid, info.JLBH, display_jlbh, person_id, gwid, gwId, fdbh, deptid, jyflid);
                    }
                }
                // Also reached when the target step has no post row at all; only the item insert
                // has happened then.
                return true;
            }
            else
            {
                // Reached only when CheckInputSPJG fails.
                return false;
            }
        }

        /// <summary>
        /// Posts for the step type 1 step of a flow. Record-specific rows in ZS_SPHQGWITEM are
        /// tried first, filtered by flow JLBH, MSGID and the record's JLBH, then the default
        /// ZS_SPHQGW rows for the step id and MSGID. Returns null when both are empty.
        /// </summary>
        public DataTable GetSplcBjGw(string id, string jlbh, string msgid, string djjlbh)
        {
            // A.LCLX=1 limits both queries to that one step type.
            string sql1 = " select B.* from ZS_SPLCBZ A,ZS_SPHQGWITEM B where  A.ID=B.ID and A.LCLX=1 ";
            if (!string.IsNullOrEmpty(jlbh))
            {
                sql1 = sql1 + " and A.JLBH = " + jlbh;
            }
            if (!string.IsNullOrEmpty(msgid))
            {
                sql1 = sql1 + " and A.MSGID = " + msgid;
            }
            if (!string.IsNullOrEmpty(djjlbh))
            {
                sql1 = sql1 + " and B.JLBH=" + djjlbh;
            }

            DataTable dt = this.DataProvider.ExecuteTable(sql1);
            // Record-specific posts take priority over the defaults.
            if (dt != null && dt.Rows.Count > 0)
                return dt;
            else
            {
                // The fallback filters by step id instead of flow JLBH and ignores the record
                // number.
                string sql2 = " select B.* from ZS_SPLCBZ A,ZS_SPHQGW B where A.ID=B.ID and A.LCLX=1 ";
                if (!string.IsNullOrEmpty(id))
                {
                    sql2 = sql2 + " and A.ID = " + id;
                }
                if (!string.IsNullOrEmpty(msgid))
                {
                    sql2 = sql2 + " and A.MSGID = " + msgid;
                }
                dt = this.DataProvider.ExecuteTable(sql2);
                if (dt != null && dt.Rows.Count > 0)
                    return dt;
                else
                    return null;
            }
        }

        /// <summary>
        /// Same filters and ordering as the five-argument overload, without the NEXTID condition.
        /// </summary>
        public DataTable GetZS_DJSPITEM(string ipmsgid, string ipjlbh, string wcbj, string order)
        {
            string sql = " select * from ZS_DJSPITEM ";

            sql += " where 1=1 ";
            if (!string.IsNullOrEmpty(ipjlbh))
            {
                sql += "    and JLBH=" + ipjlbh + " ";
            }
            if (!string.IsNullOrEmpty(ipmsgid))
            {
                sql += "    and ID in (select ID from ZS_SPLCBZ where MSGID=" + ipmsgid + ") ";
            }
            if (!string.IsNullOrEmpty(wcbj))
            {
                sql += "    and WCBJ IN (" + wcbj + ") ";
            }
            if (order.ToUpper() == "ASC")
            {
                sql += " order by SEQUE asc ";
            }
            else if (order.ToUpper() == "DESC")
            {
                sql += " order by SEQUE desc ";
            }
            else
            {
                sql += " order by SEQUE ";
            }
            return DataProvider.ExecuteTable(sql);
        }

        /// <summary>
        /// Posts of a step: rows recorded for the given record in ZS_SPHQGWITEM win; otherwise the
        /// step's default rows in ZS_SPHQGW, which have no record filter.
        /// </summary>
        public DataTable GetSPLCGW(string id, string gwid, string jlbh)
        {
            // With an empty jlbh the item table is searched for all records.
            DataTable dt = GetSPLCGWITEM(id, gwid, jlbh);
            if (dt != null && dt.Rows.Count > 0)
                return dt;
            else
            {
                // id and gwid are trimmed before being placed in the SQL.
                string sql = "  select * from ZS_SPHQGW where 1=1 ";
                if (!string.IsNullOrEmpty(id))
                {
                    sql = sql + " and ID = " + id.Trim();
                }
                if (!string.IsNullOrEmpty(gwid))
                {
                    sql = sql + " and SPGWID = " + gwid.Trim();
                }

                return DataProvider.ExecuteTable(sql);
            }
        }

        /// <summary>
        /// Record-level posts; each non-empty argument adds its filter.
        /// </summary>
        public DataTable GetSPLCGWITEM(string id, string gwid, string jlbh)
        {
            string sql = "  select * from ZS_SPHQGWITEM where 1=1 ";
            if (!string.IsNullOrEmpty(id))
            {
                sql = sql + " and ID = " + id.Trim();
            }
            if (!string.IsNullOrEmpty(gwid))
            {
                sql = sql + " and SPGWID = " + gwid.Trim();
            }
            if (!string.IsNullOrEmpty(jlbh))
            {
                sql += " AND JLBH=" + jlbh;
            }
            return DataProvider.ExecuteTable(sql);
        }

        /// <summary>
        /// LCLX, SPGWID and PFMBID for a step id, from the first source with rows: ZS_SPLCBZ joined
        /// to ZS_SPHQGW, then ZS_SPLCBZITEM, then ZS_SPLCBZ alone.
        /// </summary>
        public DataTable Get_GwId(string id)
        {
            // With an empty id this first query is not filtered and returns every step with posts.
            string sql = " SELECT B.LCLX,S.SPGWID,B.PFMBID from ZS_SPLCBZ B,ZS_SPHQGW S WHERE B.ID=S.ID ";
            if (!string.IsNullOrEmpty(id))
            {
                sql = sql + " and B.ID = " + id;
            }
            DataTable dt = DataProvider.ExecuteTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt;
            }
            else
            {
                // ZS_SPLCBZITEM has no PFMBID column here, so the result gets NULL for it and
                // keeps the same shape.
                sql = " SELECT  B.LCLX,B.SPGWID,NULL AS PFMBID from ZS_SPLCBZITEM B where 1=1";
                if (!string.IsNullOrEmpty(id))
                {
                    sql = sql + " and B.ID = " + id;
                }
                dt = DataProvider.ExecuteTable(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt;
                }
                else
                {
                    // Last source is the step row itself, so its own SPGWID is used.
                    sql = "select B.LCLX,B.SPGWID,B.PFMBID from ZS_SPLCBZ B where 1=1";
                    if (!string.IsNullOrEmpty(id))
                    {
                        sql = sql + " and B.ID = " + id;
                    }
                    else
                    {
                        // null only when id is empty and the first two queries returned nothing.
                        return null;
                    }
                    return DataProvider.ExecuteTable(sql);
                }
            }
        }

        /// <summary>
        /// Removes pending DJZT rows for a record. A GWID of "0" or empty removes all rows for the
        /// MSGID and JLBH; any other GWID removes only that post's rows. Nothing is deleted when
        /// MSGID or JLBH is empty.
        /// </summary>
        public void DecDJZTCount(string ProcMsgID, string iJLBH, string iGWID)
        {
            // Callers in this file pass an empty GWID, so they take the delete-all path.
            if(iGWID == "0" && !string.IsNullOrEmpty(ProcMsgID) && !string.IsNullOrEmpty(iJLBH))
            {
                string Cmdsql = "delete from DJZT where MSGID=" + ProcMsgID + " and JLBH=" + iJLBH;
                this.DataProvider.ExecuteTable(Cmdsql);
            }
            else if(!string.IsNullOrEmpty(ProcMsgID) && !string.IsNullOrEmpty(iJLBH) && !string.IsNullOrEmpty(iGWID))
            {
                // Statements run through ExecuteTable; no result is read.
                string Cmdsql1 = "delete from DJZT where MSGID=" + ProcMsgID + " and JLBH=" + iJLBH + " and GWID=" + iGWID;
                this.DataProvider.ExecuteTable(Cmdsql1);
            }
            else if(!string.IsNullOrEmpty(ProcMsgID) && !string.IsNullOrEmpty(iJLBH) &&  string.IsNullOrEmpty(iGWID))
            {
                // Same statement as the "0" branch.
                string Cmdsql2 = "delete  from DJZT where MSGID=" + ProcMsgID + " and JLBH=" + iJLBH;
                this.DataProvider.ExecuteTable(Cmdsql2);
            }
        }

        /// <summary>
        /// Upserts one DJZT row for the next post and then the matching CLZT row for the current
        /// post. Empty inputs become "0", and an empty display number falls back to JLBH.
        /// </summary>
        public void IncDJZTCount(string ProcMsgID, string iJLBH, string display_jlbh, string person_id, string CurGWID, string NextGWID,string fdbh, string deptid, string jyflid)
        {
            DJZTInfo djzt = new DJZTInfo();
            djzt.MSGID = ProcMsgID;
            djzt.JLBH = iJLBH;
            if (!string.IsNullOrEmpty(display_jlbh))
                djzt.DISPLAY_JLBH = display_jlbh;
            else
                djzt.DISPLAY_JLBH = iJLBH;
            if (!string.IsNullOrEmpty(NextGWID))
                djzt.CZYGRPID = NextGWID;
            else
                djzt.CZYGRPID = "0";
            if (!string.IsNullOrEmpty(fdbh))
                djzt.FDBH = fdbh;
            else
                djzt.FDBH = "0";
            if (!string.IsNullOrEmpty(deptid))
                djzt.DEPTID = deptid;
            else
                djzt.DEPTID = "0";
            if (!string.IsNullOrEmpty(jyflid))
                djzt.JYFLID = jyflid;
            else
                djzt.JYFLID = "0";
            if (string.IsNullOrEmpty(djzt.CZYGRPID))
                djzt.CZYGRPID = "0";
            // The dao member is created on first use and then shared with IncCLZTCount.
            if (dao == null)
                dao = this.DataProvider.GetDao();
            // Update first; an Insert happens only when no row was changed, so calling again with
            // the same key refreshes the row instead of adding one.
            if (dao.Update(djzt) == 0)
            {
                dao.Insert(djzt);
            }
            // CLZT uses the current post (CurGWID), while DJZT above used the next post.
            IncCLZTCount(ProcMsgID, iJLBH, display_jlbh, person_id, CurGWID, fdbh, deptid, jyflid);
        }

        /// <summary>
        /// Upserts the CLZT row for the person and current post, with "0" for any empty field and
        /// JLBH as the display number when none is given.
        /// </summary>
        public void IncCLZTCount(string ProcMsgID, string iJLBH, string display_jlbh, string person_id, string CurGWID,string fdbh, string deptid, string jyflid)
        {
            CLZTInfo clzt = new CLZTInfo();
            clzt.MSGID = ProcMsgID;
            clzt.JLBH = iJLBH;
            if (!string.IsNullOrEmpty(display_jlbh))
                clzt.DISPLAY_JLBH = display_jlbh;
            else
                clzt.DISPLAY_JLBH = iJLBH;
            if (!string.IsNullOrEmpty(person_id))
                clzt.PERSON_ID = person_id;
            else
                clzt.PERSON_ID = "0";
            if (!string.IsNullOrEmpty(CurGWID))
                clzt.CZYGRPID = CurGWID;
            else
                clzt.CZYGRPID = "0";
            if (!string.IsNullOrEmpty(fdbh))
                clzt.FDBH = fdbh;
            else
                clzt.FDBH = "0";
            if (!string.IsNullOrEmpty(deptid))
                clzt.DEPTID = deptid;
            else
                clzt.DEPTID = "0";
            if (!string.IsNullOrEmpty(jyflid))
                clzt.JYFLID = jyflid;
            else
                clzt.JYFLID = "0";
            if (dao == null)
                dao = this.DataProvider.GetDao();

            // Same update-then-insert pattern as the DJZT row.
            if (dao.Update(clzt) == 0)
            {
                dao.Insert(clzt);
            }
        }

        /// <summary>
        /// Sets steptid to the step a record is waiting on and curlclx to that step's LCLX. Both
        /// stay empty when any argument is empty or no step is found. The branches after the lookup
        /// only decide where the method returns; they do not change either output.
        /// </summary>
        public void GetCurIDWindows(string jlbh, string msgid, string person_id, out string curlclx, out string steptid)
        {
            string next_splc_id = "";
            DataTable dtspByd = new DataTable();

            curlclx = "";
            steptid = "";
            string gwid = "";
            DataTable dtspsy = new DataTable();
            // All three inputs are needed; otherwise both outputs stay empty and only the step
            // type checks below run.
            if (!string.IsNullOrEmpty(msgid) && !string.IsNullOrEmpty(jlbh) && !string.IsNullOrEmpty(person_id))
            {
                DataTable dt = new DataTable();
                dt = GetSplcBz(jlbh, msgid);
                DataTable dtSplc;

                // Row 0 of GetSplcBz decides the step: a NEXTID other than "0" or empty wins,
                // otherwise its ID when that is not "0" or empty.
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["NEXTID"].ToString() != "0" && !string.IsNullOrEmpty(dt.Rows[0]["NEXTID"].ToString()))
                    {
                        if (dt.Rows[0]["NEXTID"].ToString() != "0")
                        {
                            next_splc_id = dt.Rows[0]["NEXTID"].ToString();
                        }
                        else
                        {
                            next_splc_id = dt.Rows[0]["ID"].ToString();
                        }
                        steptid = next_splc_id;
                        dtSplc = Get_GwId(next_splc_id);
                        if (dtSplc.Rows.Count > 0)
                        {
                            curlclx = dtSplc.Rows[0]["LCLX"].ToString();
                            gwid = dtSplc.Rows[0]["SPGWID"].ToString();
                        }
                    }
                    else if (dt.Rows[0]["ID"].ToString() != "0" && !string.IsNullOrEmpty(dt.Rows[0]["ID"].ToString()))
                    {
                        // No next step recorded, so the row's own ID is the current step.
                        next_splc_id = dt.Rows[0]["ID"].ToString();
                        steptid = next_splc_id;
                        dtSplc = Get_GwId(next_splc_id);
                        if (dtSplc.Rows.Count > 0)
                        {
                            curlclx = dtSplc.Rows[0]["LCLX"].ToString();
                            gwid = dtSplc.Rows[0]["SPGWID"].ToString();
                        }
                    }
                }
                else
                {
                    // No item yet for this record: the first step comes from GetSplcId with the
                    // JLBH of IsSplc(msgid).
                    DataTable dtByd = new DataTable();
                    DataTable dtSplcByd = new DataTable();
                    // Both IsSplc and GetSplcId must return rows, or the outputs stay empty.
                    dtByd = IsSplc(msgid);
                    if (dtByd.Rows.Count > 0)
                    {
                        dtSplcByd = GetSplcId(dtByd.Rows[0]["JLBH"].ToString(), msgid);
                        if (dtSplcByd.Rows.Count > 0)
                        {
                            next_splc_id = dtSplcByd.Rows[0]["ID"].ToString();
                            steptid = next_splc_id;
                            dt = Get_GwId(next_splc_id);
                            if (dt.Rows.Count > 0)
                            {
                                gwid = dt.Rows[0]["SPGWID"].ToString();
                                curlclx = dt.Rows[0]["LCLX"].ToString();
                            }
                        }
                    }
                }

                // Posts the person holds for this step and record, matched by GWID against the
                // step's post rows below.
                dtspsy = GetSPGWIDByRYXXandLCID(person_id, curlclx, steptid, jlbh);

                DataTable dtitemsplc = new DataTable();
                dtitemsplc = GetSPLCGW(steptid, "", jlbh);

                // The loops compare posts and stop early on a match; they do not change the
                // outputs.
                for (int i = 0; i < dtitemsplc.Rows.Count; i++)
                {
                    for (int j = 0; j < dtspsy.Rows.Count; j++)
                    {
                        if (dtitemsplc.Rows[i]["SPGWID"].ToString() == dtspsy.Rows[j]["GWID"].ToString())
                        {
                            break;

                        }
                    }
                }

            }

            // Begin step: looks for a post the person holds among the flow's step posts, and
            // returns at the first match.
            if (curlclx == ((int)DqLclx.Begin).ToString())
            {

                DataTable dtsplc = new DataTable();

                DataTable dtspsyByd = new DataTable();
                dtspsyByd = IsSplc(msgid);
                if (dtspsyByd.Rows.Count > 0)
                {
                    dtsplc = GetSplcGw(dtspsyByd.Rows[0]["JLBH"].ToString(), msgid, jlbh);

                }
                // dtsplc stays an empty table when IsSplc finds nothing, so the loop is skipped.
                for (int i = 0; i < dtsplc.Rows.Count; i++)
                {
                    for (int j = 0; j < dtspsy.Rows.Count; j++)
                    {
                        if (dtspsy.Rows[j]["GWID"].ToString() == dtsplc.Rows[i]["SPGWID"].ToString())
                        {
                            gwid = dtsplc.Rows[i]["SPGWID"].ToString();
                            return;
                        }
                    }
                }
            }
            else if (curlclx == ((int)DqLclx.Bj).ToString())
            {
                // Bj step: returns as soon as one of the person's posts equals the step's SPGWID.
                for (int i = 0; i < dtspsy.Rows.Count; i++)
                {
                    if (dtspsy.Rows[i]["GWID"].ToString() == gwid)
                    {
                        return;
                    }
                }
            }
            else if (curlclx == ((int)DqLclx.Hq).ToString())
            {
                DataTable dtsplci = new DataTable();
                if (dtspsy.Rows.Count > 0)
                {
                    // Hq step: checks the person's posts in order and returns on the first one
                    // that has a post row for this step.
                    for (int j = 0; j < dtspsy.Rows.Count; j++)
                    {
                        dtsplci = GetSPLCGW(steptid, dtspsy.Rows[j]["GWID"].ToString(), jlbh);
                        if (dtsplci.Rows.Count > 0)
                        {
                            DataTable dtsprq = new DataTable();
                            // SPRS is the post's required count; Convert.ToInt32 throws when it is
                            // not a number.
                            int spr = Convert.ToInt32(dtsplci.Rows[0]["SPRS"].ToString());
                            dtsprq = Get_Spr(jlbh, steptid, dtspsy.Rows[j]["GWID"].ToString(), "0", "0",msgid);

                            int sprCount = dtsprq.Rows.Count;

                            // No approval recorded yet for this post, so it is still open.
                            if (dtsprq.Rows.Count == 0)
                            {
                                gwid = dtspsy.Rows[j]["GWID"].ToString();
                                return;
                            }
                            // Fewer recorded approvals than SPRS: the post is open unless this
                            // person already approved with it. Example: SPRS 3 and two recorded
                            // rows leaves one place open.
                            if (spr > sprCount)
                            {
                                for (int i = 0; i < dtsprq.Rows.Count; i++)
                                {
                                    if (person_id == dtsprq.Rows[i]["SPR"].ToString() && dtspsy.Rows[j]["GWID"].ToString() == dtsprq.Rows[i]["SPGWID"].ToString())
                                    {
                                        return;
                                    }
                                }
                                gwid = dtspsy.Rows[j]["GWID"].ToString();
                                return;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
                else
                {
                    return;
                }
            }
        }
        #endregion
    }
}
