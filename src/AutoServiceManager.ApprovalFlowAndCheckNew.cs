/*
 * Handles two jobs: looking up approval-flow data, and running scheduled data-comparison checks.
 * The flow queries read the ZS_SPLCBZ, ZS_SPHQGW, ZS_SPHQGWITEM, ZS_DJSPITEM and ZS_SPLCTJ tables.
 * GetSPLCWindows first calls GetCurIDWindows for the current type and step, then reads the latest
 * recorded step through GetSplcBz. If no step is recorded, it falls back to IsSplc and GetSplcId.
 * It then takes the step's transitions from GetNextLc and keeps only those whose TJSQL condition,
 * run through Gettjsql, returns rows. AutoCheckNew reads the check items that are due, runs two
 * queries on two configured data sources and compares them cell by cell. For each compared cell it
 * writes one BFDATACHECK row, adds warning-log entries for every mismatch, and then stamps the
 * item's last execution time. The static S_ wrappers create a fresh manager per call, turn
 * exceptions into false, and copy the message into rMsg.
 */
using System;
using System.Data;
using DataProvider;
using Newtonsoft.Json;
using System.Net;
using Newtonsoft.Json.Linq;
using BaseUtilsNew;

namespace lorlatro.AutoManager
{
    /// <summary>
    /// Desciption:AutoServiceManager
    /// Version:WCServices_2.0
    /// </summary>
    public partial class AutoServiceManager : ManagerBase
    {
        /// <summary>
        /// 获取审批流程
        /// <param name="jlbh"></param>
        /// <param name="msgid"></param>
        /// <param name="djjlbh"></param>
        /// </summary>
        public DataTable GetSplcGw(string jlbh, string msgid, string djjlbh)
        {
            // Posts stored per document in the item table take precedence: if any match, they are
            // returned and neither step-level query below runs.
            DataTable dataTable = GetSplcGwItem(jlbh, msgid, djjlbh);
            if (dataTable != null && dataTable.Rows.Count > 0)
                return dataTable;

            string sqlStr;
            // First fallback: posts configured on LCLX='0' steps in ZS_SPHQGW, filtered by
            // whichever of jlbh and msgid are non-empty. djjlbh plays no part from here on, and
            // with both filters empty every LCLX='0' step's posts are joined.
            sqlStr = " select B.* from ZS_SPLCBZ A,ZS_SPHQGW B where A.ID=B.ID and A.LCLX='0'";
            if (!string.IsNullOrEmpty(jlbh))
            {
                sqlStr = sqlStr + " and A.JLBH = :JLBH";
            }
            if (!string.IsNullOrEmpty(msgid))
            {
                sqlStr = sqlStr + " and A.MSGID = :MSGID";
            }
            // Both bind names are always passed, but only those appended to the SQL are referenced
            // by it.
            dataTable = this.DataProvider.ExecuteTable(sqlStr, new { JLBH = jlbh, MSGID = msgid });
            if (dataTable != null && dataTable.Rows.Count > 0)
                return dataTable;

            // Second fallback: one row per matching LCLX='0' step whose SPGWID is null or 0, each
            // carrying a constant SPGWID of 0. A step with a non-zero SPGWID but no ZS_SPHQGW rows
            // yields nothing here, so the result is then an empty table.
            sqlStr = " SELECT 0 SPGWID FROM ZS_SPLCBZ A WHERE A.LCLX='0' AND NVL(A.SPGWID,0)=0 ";
            if (!string.IsNullOrEmpty(jlbh))
            {
                sqlStr = sqlStr + " and A.JLBH = :JLBH";
            }
            if (!string.IsNullOrEmpty(msgid))
            {
                sqlStr = sqlStr + " and A.MSGID = :MSGID";
            }
            return this.DataProvider.ExecuteTable(sqlStr, new { JLBH = jlbh, MSGID = msgid });
        }

        /// <summary>
        /// 获取审批流程岗位
        /// <param name="jlbh"></param>
        /// <param name="msgid"></param>
        /// <param name="djjlbh"></param>
        /// </summary>
        public DataTable GetSplcGwItem(string jlbh, string msgid, string djjlbh)
        {
            string sqlStr;
            // Same join and A-side filters as the first fallback in GetSplcGw, but against
            // ZS_SPHQGWITEM. jlbh matches the step's A.JLBH, while djjlbh matches the item row's
            // own B.JLBH.
            sqlStr = " select B.* from ZS_SPLCBZ A,ZS_SPHQGWITEM B where A.ID=B.ID and A.LCLX='0'";
            if (!string.IsNullOrEmpty(jlbh))
            {
                sqlStr = sqlStr + " and A.JLBH = :JLBH";
            }
            if (!string.IsNullOrEmpty(msgid))
            {
                sqlStr = sqlStr + " and A.MSGID = :MSGID";
            }
            if (!string.IsNullOrEmpty(djjlbh))
            {
                sqlStr = sqlStr + " and B.JLBH=:DJJLBH";
            }
            // With all three arguments empty, every item row of every LCLX='0' step is returned.
            return this.DataProvider.ExecuteTable(sqlStr, new { JLBH = jlbh, MSGID = msgid, DJJLBH = djjlbh });
        }

        /// <summary>
        /// 获取当前审批人
        /// <param name="jlbh"></param>
        /// <param name="id"></param>
        /// <param name="gwid"></param>
        /// <param name="dm"></param>
        /// <param name="sbid"></param>
        /// <param name="msgid"></param>
        /// </summary>
        public DataTable Get_Spr(string jlbh, string id, string gwid, string dm, string sbid, string msgid)
        {
            // Only rows with WCBJ of 1 or 3 and a null QXR are candidates; each non-empty argument
            // adds one AND clause.
            string sqlStr = "select SPR,SPGWID from ZS_DJSPITEM  where WCBJ IN (1,3) AND QXR IS  NULL ";
            if (!string.IsNullOrEmpty(jlbh))
            {
                sqlStr = sqlStr + " and JLBH = :JLBH";
            }
            if (!string.IsNullOrEmpty(id))
            {
                sqlStr = sqlStr + " and ID = :ID";
            }
            if (!string.IsNullOrEmpty(gwid))
            {
                sqlStr = sqlStr + " and SPGWID = :SPGWID";
            }
            if (!string.IsNullOrEmpty(dm))
            {
                sqlStr = sqlStr + " and DM = :DM";
            }
            if (!string.IsNullOrEmpty(sbid))
            {
                sqlStr = sqlStr + " and SBID = :SBID";
            }
            if (!string.IsNullOrEmpty(msgid))
            {
                sqlStr = sqlStr + " and MSGID = :MSGID";
            }
            // This clause is appended unconditionally, so :JLBH and :MSGID are bound here even
            // when their optional filters were skipped. It keeps only rows whose SEQUE is after
            // the last SPJG=-1 row for that jlbh and msgid. When no such row exists, MAX yields
            // NULL, the comparison is not true, and the result is empty.
            sqlStr = sqlStr + " AND SEQUE>(SELECT MAX(SEQUE) FROM ZS_DJSPITEM WHERE SPJG=-1 AND JLBH=:JLBH AND MSGID=:MSGID)";
            return this.DataProvider.ExecuteTable(sqlStr, new { JLBH = jlbh, ID = id, SPGWID = gwid, DM = dm, SBID = sbid, MSGID = msgid });
        }

        /// <summary>
        ///根据账期信息查询出当前审批节点存放窗口的列表
        /// </summary>
        /// <param name="jlbh"></param>
        /// <param name="msgid"></param>
        /// <param name="curlclx"></param>
        /// <returns></returns>
        public DataTable GetSPLCWindows(string jlbh, string msgid, string person_id, ref string curlclx, ref string stepid)
        {
            // dt starts with no columns and is returned untouched when jlbh or msgid is empty, or
            // when no usable step or flow definition is found.
            DataTable dt = new DataTable();
            string nextid = "";
            //用流程的事物ID取流程编辑表，看看当前的审批位置在哪里
            if (!string.IsNullOrEmpty(msgid) && !string.IsNullOrEmpty(jlbh))
            {
                //取当前审批流程类型
                GetCurIDWindows(jlbh, msgid, person_id, out curlclx, out stepid); 
                // curlclx and stepid are passed on as out arguments, so the values the caller
                // supplied are discarded and replaced before anything below reads curlclx.
                DataTable BZ = new DataTable();
                // GetSplcBz sorts by SEQUE descending, so row 0 is the most recent step recorded
                // for this jlbh and msgid.
                BZ = GetSplcBz(jlbh, msgid);
                if (BZ.Rows.Count > 0)
                {
                    // A non-zero, non-blank NEXTID takes precedence; NEXTID is already NVL'd to 0
                    // in SQL, so a null arrives as "0". Only if NEXTID is unusable is the step's
                    // own ID tried. If both are 0 or blank, neither branch returns and the empty
                    // dt comes back at the end.
                    if (BZ.Rows[0]["NEXTID"].ToString() != "0" && !string.IsNullOrEmpty(BZ.Rows[0]["NEXTID"].ToString().Trim()))
                    {
                        nextid = BZ.Rows[0]["NEXTID"].ToString();
                        // For type "2" no transitions are read. Instead a fixed two-row table is
                        // built with the six columns GetNextLc returns plus Value and Item. The
                        // pass row has Value and JGID "1", the fail row has "0", and both have
                        // LCLX "2".
                        if (curlclx == "2")
                        {
                            dt.Columns.Add("Value");
                            dt.Columns.Add("Item");
                            dt.Columns.Add("TJMS");
                            dt.Columns.Add("TJSQL");
                            dt.Columns.Add("TJZT");
                            dt.Columns.Add("LCLX");
                            dt.Columns.Add("JGMS");
                            dt.Columns.Add("JGID");
                            dt.Rows.Add(new object[] { "1", "通过", "通过", "", "1", "2", "通过", "1" });
                            dt.Rows.Add(new object[] { "0", "不通过", "不通过", "", "0", "2", "不通过", "0" });
                        }
                        else
                        {
                            //根据WINDOWID取TABS及标头
                            dt = GetNextLc(nextid);
                            // A transition with a non-empty TJSQL survives only if Gettjsql
                            // returns at least one row; a null or empty result removes it. After
                            // RemoveAt(i), i and iCount are both decremented so the row that
                            // shifted into slot i is examined next. Example: rows a, b, c with b
                            // failing: at i=1 b is removed, i becomes 0 and then 1 again, which
                            // now points to c, and iCount is 2.
                            if (dt != null)
                            {
                                int iCount = dt.Rows.Count;
                                DataTable del_dt = new DataTable();
                                for (int i = 0; i < iCount; i++)
                                {
                                    //判断TJSQL  
                                    if (!string.IsNullOrEmpty(dt.Rows[i]["TJSQL"].ToString()))
                                    {
                                        // Every condition is evaluated with the caller's jlbh and
                                        // person_id as binds.
                                        del_dt = Gettjsql(jlbh, dt.Rows[i]["TJSQL"].ToString(), person_id);
                                        if (del_dt == null)
                                        {
                                            dt.Rows.RemoveAt(i);
                                            i--;
                                            iCount--;
                                        }
                                        else
                                        {
                                            if (del_dt.Rows.Count == 0)
                                            {
                                                dt.Rows.RemoveAt(i);
                                                i--;
                                                iCount--;
                                            }
                                        }
                                    }
                                }
                            }
                        }                        

                        // This return is reached even when every transition was filtered out,
                        // giving a table with columns but no rows.
                        return dt;
                    }
                    else if (BZ.Rows[0]["ID"].ToString() != "0" && !string.IsNullOrEmpty(BZ.Rows[0]["ID"].ToString().Trim()))
                    {
                        //根据流程设置的事项类型获取事项的窗口名称
                        nextid = BZ.Rows[0]["ID"].ToString();
                        // Same type-2 shortcut and TJSQL filtering as the NEXTID branch, but
                        // transitions are read for the step's own ID.
                        if (curlclx == "2")
                        {
                            dt.Columns.Add("Value");
                            dt.Columns.Add("Item");
                            dt.Columns.Add("TJMS");
                            dt.Columns.Add("TJSQL");
                            dt.Columns.Add("TJZT");
                            dt.Columns.Add("LCLX");
                            dt.Columns.Add("JGMS");
                            dt.Columns.Add("JGID");
                            dt.Rows.Add(new object[] { "1", "通过", "通过", "", "1", "2", "通过", "1" });
                            dt.Rows.Add(new object[] { "0", "不通过", "不通过", "", "0", "2", "不通过", "0" });
                        }
                        else
                        {
                            //根据WINDOWID取TABS及标头
                            dt = GetNextLc(nextid);
                            if (dt != null)
                            {
                                int iCount = dt.Rows.Count;
                                DataTable del_dt = new DataTable();
                                for (int i = 0; i < iCount; i++)
                                {
                                    //判断TJSQL  
                                    if (!string.IsNullOrEmpty(dt.Rows[i]["TJSQL"].ToString()))
                                    {
                                        del_dt = Gettjsql(jlbh, dt.Rows[i]["TJSQL"].ToString(), person_id);
                                        if (del_dt == null)
                                        {
                                            dt.Rows.RemoveAt(i);
                                            i--;
                                            iCount--;
                                        }
                                        else
                                        {
                                            if (del_dt.Rows.Count == 0)
                                            {
                                                dt.Rows.RemoveAt(i);
                                                i--;
                                                iCount--;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        return dt;
                    }
                }
                else
                {
                    //新的流程无值创建 流程属性看流程类型只有申请
                    DataTable DT_SPLC = new DataTable();
                    DataTable DT_SPLC_ID = new DataTable();

                    // No step is recorded yet: IsSplc looks for an active (STATUS=1) ZS_SPLCDY
                    // definition for msgid. msgid is known to be non-empty here, so IsSplc does
                    // not return null.
                    DT_SPLC = IsSplc(msgid);
                    //如果设置了流程
                    if (DT_SPLC.Rows.Count > 0)
                    {
                        // The definition's JLBH, not the caller's jlbh, locates the LCLX='0'
                        // starting step. Only the first definition row and the first step row are
                        // used.
                        DT_SPLC_ID = GetSplcId(DT_SPLC.Rows[0]["JLBH"].ToString(), msgid);
                         //获取流程类型
                        if (DT_SPLC_ID.Rows.Count > 0)
                        {
                            nextid = DT_SPLC_ID.Rows[0]["ID"].ToString();
                            // Same type-2 shortcut and TJSQL filtering as above; the TJSQL
                            // conditions still bind the caller's jlbh.
                            if (curlclx == "2")
                            {
                                dt.Columns.Add("Value");
                                dt.Columns.Add("Item");
                                dt.Columns.Add("TJMS");
                                dt.Columns.Add("TJSQL");
                                dt.Columns.Add("TJZT");
                                dt.Columns.Add("LCLX");
                                dt.Columns.Add("JGMS");
                                dt.Columns.Add("JGID");
                                dt.Rows.Add(new object[] { "1", "通过", "通过", "", "1", "2", "通过", "1" });
                                dt.Rows.Add(new object[] { "0", "不通过", "不通过", "", "0", "2", "不通过", "0" });
                            }
                            else
                            {
                                //根据WINDOWID取TABS及标头
                                dt = GetNextLc(nextid);
                                if (dt != null)
                                {
                                    int iCount = dt.Rows.Count;
                                    DataTable del_dt = new DataTable();
                                    for (int i = 0; i < iCount; i++)
                                    {
                                        //判断TJSQL  
                                        if (!string.IsNullOrEmpty(dt.Rows[i]["TJSQL"].ToString()))
                                        {
                                            del_dt = Gettjsql(jlbh, dt.Rows[i]["TJSQL"].ToString(), person_id);
                                            if (del_dt == null)
                                            {
                                                dt.Rows.RemoveAt(i);
                                                i--;
                                                iCount--;
                                            }
                                            else
                                            {
                                                if (del_dt.Rows.Count == 0)
                                                {
                                                    dt.Rows.RemoveAt(i);
                                                    i--;
                                                    iCount--;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            return dt;
                        }
                    }
                }
            }
            return dt;
        }


        /// <summary>
        /// True when at least one ZS_SPHQGWITEM row matches both id and jlbh; a null or empty
        /// result gives false.
        /// </summary>
        public bool IsExistsDJSPHQGW(string id, string jlbh)
        {
            bool IsExists = false;
            string sql = "select * from ZS_SPHQGWITEM WHERE ID=:ID AND JLBH=:JLBH";
            DataTable dt = this.DataProvider.ExecuteTable(sql, new { ID = id, JLBH = jlbh });
            if (dt != null && dt.Rows.Count > 0)
                IsExists = true;
            return IsExists;
        }

        /// <summary>
        /// 根据人员信息与环节ID取SPGWID（岗位ID）
        /// </summary>
        /// <param name="person_id"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetSPGWIDByRYXXandLCID(string person_id, string lclx, string id,string jlbh)
        {
            // Builds a distinct list of GWID values from ZS_RYXX, ordered by GWID. With an empty
            // id and no person filter it returns every GWID in ZS_RYXX.
            string sqlStr = " ";
            sqlStr += " select distinct R.GWID ";
            sqlStr += " from ZS_RYXX R ";
            sqlStr += " where 1=1 "; 
            if (!string.IsNullOrEmpty(id))
            {
                //判断lclx，审批与查看环节GWID存放方式不一样
                if (lclx == "0" || lclx == "2")
                {
                    // This check costs one extra query before the main one and decides which table
                    // the EXISTS clause reads.
                    if (IsExistsDJSPHQGW(id,jlbh))
                    {
                        sqlStr = sqlStr + "   and exists (select 1 from ZS_SPHQGWITEM S where R.GWID=S.SPGWID and S.ID=:ID AND S.JLBH=:JLBH) ";
                    }
                    else
                    {
                        sqlStr = sqlStr + "   and exists (select 1 from ZS_SPHQGW S where R.GWID=S.SPGWID and S.ID=:ID) ";
                    }
                }
                else
                {
                    sqlStr = sqlStr + "   and exists (select 1 from ZS_SPLCBZ S where R.GWID=S.SPGWID and S.ID=:ID) ";
                }

                
            }        

            // A person_id of "-1" is treated like an empty one, so no person filter is added.
            if (!string.IsNullOrEmpty(person_id) && person_id != "-1")
            {
                sqlStr = sqlStr + "   and R.PERSON_ID=:PERSON_ID";
            }

            sqlStr += " order by R.GWID ";
            // All three binds are passed regardless of which clauses were added.
            return this.DataProvider.ExecuteTable(sqlStr, new { ID = id, JLBH = jlbh, PERSON_ID = person_id });

        }

        /// <summary>
        /// 根据账期信息查询流程当前环节表
        /// </summary>
        /// <param name="jlbh"></param>
        /// <param name="msgid"></param>
        /// <returns></returns>
        public DataTable GetSplcBz(string jlbh, string msgid)
        {
            string sqlStr = "";
            // NEXTID is NVL'd to 0 so that a missing next step reads as "0", which GetSPLCWindows
            // tests for.
            sqlStr += " select M.SPJG,M.ID,nvl(M.NEXTID,0) NEXTID,M.SPR,S.LCLX,S.LCMC ";
            sqlStr += " from ZS_SPLCBZ S,ZS_DJSPITEM M ";
            sqlStr += " where S.ID=M.ID";

            if (!string.IsNullOrEmpty(jlbh))
            {
                sqlStr = sqlStr + " and M.JLBH= :JLBH";
            }
            if (!string.IsNullOrEmpty(msgid))
            {
                sqlStr = sqlStr + " and S.MSGID = :MSGID";
            }
            // The ORDER BY makes row 0 the latest step by SEQUE.
            sqlStr += " order by SEQUE desc ";
            // The SQL is built first, but null is returned unless both jlbh and msgid are
            // non-empty. So whenever the query actually runs, both optional clauses are present.
            if (string.IsNullOrEmpty(jlbh) || string.IsNullOrEmpty(msgid))
            {
                return null;
            }
            return this.DataProvider.ExecuteTable(sqlStr, new { JLBH = jlbh, MSGID = msgid });
        }

        /// <summary>
        /// 根据账期信息查询账期流程申请表
        /// </summary>
        /// <param name="jlbh"></param>
        /// <param name="msgid"></param>
        /// <returns></returns>
        public DataTable GetSplcId(string jlbh, string msgid)
        {
            // Same rule as GetSplcBz: null when either argument is empty, otherwise both filters
            // apply.
            string sqlStr = " select * from ZS_SPLCBZ where LCLX='0' ";
            if (!string.IsNullOrEmpty(jlbh))
            {
                sqlStr = sqlStr + " and JLBH = :JLBH";
            }
            if (!string.IsNullOrEmpty(msgid))
            {
                sqlStr = sqlStr + " and MSGID = :MSGID";
            }
            if (string.IsNullOrEmpty(jlbh) || string.IsNullOrEmpty(msgid))
            {
                return null;
            }
            return this.DataProvider.ExecuteTable(sqlStr, new { JLBH = jlbh, MSGID = msgid });
        }

        /// <summary>
        /// 取每一步流程的相关跳转
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetNextLc(string id)
        {
            string sqlStr = " select ";
            // JGID and TJZT are turned into text per database type: CONCAT with '' on MySQL and
            // to_char otherwise.
            if (GetCurrentDbType(this.DataProvider)== DbType.MySql)
            {
                sqlStr += "  CONCAT(T.JGID,'') AS JGID, CONCAT(T.TJZT,'') as TJZT,";
            }
            else
            {
                sqlStr += "  to_char(T.JGID) AS JGID,to_char(T.TJZT) as TJZT,";
            }
            sqlStr += " T.JGMS,T.TJMS,T.TJSQL,B.LCLX  ";
            sqlStr += "   from ZS_SPLCTJ T,ZS_SPLCBZ B ";
            // Each transition is joined to its target step (T.JGID = B.ID), so LCLX describes the
            // target. With an empty id, every transition is returned, sorted by TJZT descending.
            sqlStr += "  where T.JGID = B.ID ";
            if (!string.IsNullOrEmpty(id))
            {
                sqlStr = sqlStr + "   and T.ID = :ID";
            }
            sqlStr += " order by T.TJZT DESC ";
            return this.DataProvider.ExecuteTable(sqlStr, new { ID = id });
        }

        /// <summary>
        /// 查询跳转窗口  页面就认为跳转不成功
        /// </summary>
        /// <param name="tjsql"></param>
        /// <param name="personid"></param>
        /// <returns></returns>
        public DataTable Gettjsql(string jlbh, string tjsql, string personid)
        {
            if (!string.IsNullOrEmpty(tjsql) && !string.IsNullOrEmpty(jlbh))
            {
                // The stored condition is upper-cased first, so only the upper-case forms &LT; and
                // &GT; need replacing. Example: "jlbh = :jlbh and x &lt; 3" becomes "JLBH = :JLBH
                // AND X < 3". Upper-casing also makes lower-case bind names match JLBH and
                // PERSONID, and it changes any quoted text inside the condition too.
                string resultsql = tjsql.ToUpper();
                resultsql = resultsql.Replace("&LT;", "<").Replace("&GT;", ">");
                // The condition decides which of the two offered binds it references.
                return this.DataProvider.ExecuteTable(resultsql, new { JLBH = jlbh, PERSONID = personid });
            }
            else
            {
                // Null is returned when the condition or jlbh is empty; GetSPLCWindows then drops
                // the transition.
                return null;
            }
        }

        /// <summary>
        /// 判断该事物ID是否已经设置过流程
        /// </summary>
        /// <param name="msgid"></param>
        /// <returns></returns>
        public DataTable IsSplc(string msgid)
        {
            // Returns the JLBH of every active definition for msgid, or null when msgid is empty.
            string sqlStr = "select JLBH from ZS_SPLCDY where STATUS=1 ";
            if (!string.IsNullOrEmpty(msgid))
            {
                sqlStr = sqlStr + " and MSGID = :MSGID";
            }
            else
            {
                return null;
            }
            return this.DataProvider.ExecuteTable(sqlStr, new { MSGID = msgid });
        }

        /// <summary>
        /// Static entry point for the comparison job; any exception escaping AutoCheckNew is
        /// logged, its message is copied to rMsg, and false is returned.
        /// </summary>
        public static bool S_AutoCheckNew(ref string rMsg)
        {
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.AutoCheckNew(ref rMsg);
            }
            catch (Exception ex)
            {
                rMsg = ex.Message;
                bfLog.Error(ex);
                return false;

            }
        }

        public bool AutoCheckNew(ref string rmsg)
        {
            // Exceptions per item are caught inside the loop, so they do not change the returned
            // value.
            bool bIsSucess = true;

            // Selects active check items (STATUS=1, LX=1) with three data-source connections; left
            // joins turn a missing source into empty strings. An item is due when now minus its
            // interval is later than LAST_EXEC_TIME. ZXLX 0 to 5 read JGSJ as seconds, minutes,
            // hours, days, months or quarters; JGSJ defaults to 1, and a never-run item counts as
            // last run a day ago. Example: ZXLX 1, JGSJ 30, last run 40 minutes ago, so now minus
            // 30 minutes is later and the item runs. Any other ZXLX gives NULL, so the item is not
            // selected.
            string sql = "select A.XMID,A.XMVER,A.XMMC,A.XMMS,A.XXMB,IA.CONNECTION CONA,A.SQLA,IA.DBTYPE DBTYPEA,IB.CONNECTION CONB,A.SQLB,IB.DBTYPE DBTYPEB,IC.CONNECTION CONC,IC.DBTYPE DBTYPEC,A.STATUS from BFCHECKDEF A LEFT JOIN BFDATASOURCEDEF IA ON A.cona=IA.id LEFT JOIN BFDATASOURCEDEF IB ON A.conb=IB.id LEFT JOIN BFDATASOURCEDEF IC ON A.conc=IC.id WHERE A.STATUS=1 AND A.LX=1  AND (case A.ZXLX WHEN 0 THEN sysdate-nvl(A.JGSJ,1)*1/(24*3600) WHEN 1 THEN sysdate-nvl(A.JGSJ,1)*1/(24*60) \r\n   WHEN 2 THEN sysdate-nvl(A.JGSJ,1)*1/24 WHEN 3 THEN sysdate-nvl(A.JGSJ,1)*1 WHEN 4 THEN add_months(sysdate,-1*nvl(A.JGSJ,1)) WHEN 5 THEN add_months(sysdate,-3*nvl(A.JGSJ,1)) END)\r\n     >(nvl(A.LAST_EXEC_TIME, sysdate - 1))";

            DataTable dt = this.DataProvider.ExecuteTable(sql);

            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    IDataProvider dpa = null;
                    IDataProvider dpb = null;
                    IDataProvider dpc = null;
                   
                    // Source A runs SQLA and source B runs SQLB. Apart from the connection string
                    // and database type taken from the joined rows, each ConfigInfo gets fixed
                    // values.
                    ConfigInfo configInfo = new ConfigInfo()
                    {
                        appKey = "", companyCode = "", CONN_STR = dr["CONA"].ToString(), DB_TYPE = dr["DBTYPEA"].ToString(), 
                        ID = "420", MC = "", PWD = ""
                    };
                    ConfigInfo configInfo2 = new ConfigInfo()
                    {
                        appKey = "", companyCode = "", CONN_STR = dr["CONB"].ToString(), DB_TYPE = dr["DBTYPEB"].ToString(), 
                        ID = "420", MC = "", PWD = ""
                    };
                    dpa = BaseClass.GetDataproviderNew(configInfo);
                    dpb = BaseClass.GetDataproviderNew(configInfo2);
                    // Both result sets are loaded in full before any comparison, and a failure in
                    // either skips the whole item through the catch below.
                    DataTable dta = dpa.ExecuteTable(dr["SQLA"].ToString());
                    DataTable dtb = dpb.ExecuteTable(dr["SQLB"].ToString());
                    int iCount = 0;
                        
                    // Every A column except FDBH, GHDW, GROUPNAME, GROUPTITLE and RQ is a value to
                    // compare, checked row by row. Example: A has columns RQ, FDBH, AMT and CNT
                    // with 2 rows, giving 4 comparisons and 4 BFDATACHECK rows.
                    foreach (DataColumn dc in dta.Columns)
                    {
                        if (dc.ColumnName == "FDBH" || dc.ColumnName == "GHDW" || dc.ColumnName == "GROUPNAME" || dc.ColumnName == "GROUPTITLE" || dc.ColumnName == "RQ")
                            continue;

                        foreach (DataRow drow in dta.Rows)
                        {
                            // Columns missing from A fall back to FDBH "-1", GHDW "-1", today's
                            // date for RQ, and an empty group name and title.
                            string FDBH = "-1";
                            if (dta.Columns.Contains("FDBH")) FDBH = drow["FDBH"].ToString();
                            string GHDW = "-1";
                            if (dta.Columns.Contains("GHDW")) GHDW = drow["GHDW"].ToString();
                            string RQ = System.DateTime.Now.ToString("yyyy-MM-dd");
                            if (dta.Columns.Contains("RQ")) RQ = drow["RQ"].ToString();
                            string GROUPName = "";
                            if (dta.Columns.Contains("GROUPNAME")) GROUPName = drow["GROUPNAME"].ToString();
                            string GROUPTitle = "";
                            if (dta.Columns.Contains("GROUPTITLE")) GROUPTitle = drow["GROUPTITLE"].ToString();
                            string DataA = drow[dc.ColumnName].ToString();
                            string strFDBH = "";
                            // A match condition is added only when B has that column, and quotes
                            // are doubled for the DataTable.Select expression. GROUPTITLE never
                            // takes part in matching. If B has none of the four columns, the
                            // filter is just "1=1" and every A row is compared with B's first row.
                            if (dtb.Columns.Contains("FDBH")) strFDBH = " AND FDBH='" + FDBH.Replace("'", "''") + "'";
                            string strGHDW = "";
                            if (dtb.Columns.Contains("GHDW")) strGHDW = " AND GHDW='" + GHDW.Replace("'", "''") + "'";
                            string strRQ = "";
                            if (dtb.Columns.Contains("RQ")) strRQ = " AND RQ='" + RQ.Replace("'", "''") + "'";
                            string strGroupName = "";
                            if (dtb.Columns.Contains("GROUPNAME")) strGroupName = " AND GROUPNAME='" + GROUPName.Replace("'", "''") + "'";

                            DataRow[] DRARRAY = dtb.Select("1=1 " + strRQ + strFDBH + strGHDW + strGroupName);
                            string DataB = "";
                            // DataB stays "" when no B row matches or B lacks the column. An empty
                            // A value then counts as a match, and a non-empty one as a mismatch.
                            // Only the first matching B row is used.
                            if (DRARRAY.Length != 0)
                            {
                                if (dtb.Columns.Contains(dc.ColumnName))
                                {
                                    DataB = DRARRAY[0][dc.ColumnName].ToString();
                                }
                            }
                            #region MyRegion
                            string isSucess = "0";
                            // The comparison is exact equality of the ToString forms, so text
                            // "1.0" against "1" is a mismatch.
                            if (DataA == DataB) isSucess = "1";
                            else
                            {

                                #region 消息推送
                                try
                                {
                                    // On a mismatch, recipients are read from BFCHECKDEFITEM for
                                    // this item. Each recipient row may name users by SQL on its
                                    // own connection, by a fixed SENDUSERS string, or both, and
                                    // each way writes its own log entries.
                                    string sendSql = "select A.XMID,A.CHANNELID,A.TEMPLATEID,A.SENDUSERS,A.SENDUSERSQL,B.CONNECTION,B.DBTYPE from BFCHECKDEFITEM A LEFT JOIN BFDATASOURCEDEF B ON B.ID=A.SENDUSERCON WHERE A.XMID=" + dr["XMID"].ToString();
                                    DataTable sendList = this.DataProvider.ExecuteTable(sendSql);
                                    string logContentMd5 = string.Empty;

                                    WebClient wc_erp = new WebClient();
                                    wc_erp.Headers.Add("Content-Type", "application/json");
                                    try
                                    {

                                        // The message comes from the item's XXMB template, with
                                        // [RQ], [XMMC], [GROUPNAME] (only when A has that column),
                                        // [NAME] (the compared column), [DATAA] and [DATAB]
                                        // replaced. Example: "[NAME]: [DATAA]/[DATAB]" for AMT
                                        // with values 100 and 90 becomes "AMT: 100/90". An empty
                                        // result is replaced by a fixed prompt text.
                                        string Content = dr["XXMB"].ToString();
                                        Content = Content.Replace("[RQ]", RQ);
                                        Content = Content.Replace("[XMMC]", dr["XMMC"].ToString());
                                        if (dta.Columns.Contains("GROUPNAME")) Content = Content.Replace("[GROUPNAME]", drow["GROUPNAME"].ToString());
                                        Content = Content.Replace("[NAME]", dc.ColumnName);
                                        Content = Content.Replace("[DATAA]", DataA);
                                        Content = Content.Replace("[DATAB]", DataB);
                                        if (string.IsNullOrEmpty(Content)) Content = "请定义消息模板";
                                        foreach (DataRow drsend in sendList.Rows)
                                        {
                                            #region 发送人为SQL
                                            // SQL recipients need both a connection and
                                            // SENDUSERSQL; the first column of each returned row
                                            // is taken as one recipient.
                                            if (!string.IsNullOrEmpty(drsend["CONNECTION"].ToString()) && !string.IsNullOrEmpty(drsend["SENDUSERSQL"].ToString()))
                                            {
                                                ConfigInfo configInfo3 = new ConfigInfo()
                                                {
                                                    appKey = "", companyCode = "", CONN_STR = drsend["CONNECTION"].ToString(), DB_TYPE = drsend["DBTYPE"].ToString(), ID = "420", MC = "", PWD = ""
                                                };
                                                dpc = BaseClass.GetDataproviderNew(configInfo3);
                                                DataTable dtsend = dpc.ExecuteTable(drsend["SENDUSERSQL"].ToString());
                                                foreach (DataRow drs in dtsend.Rows)
                                                {
                                                    string sendUser = drs[0].ToString();
                                                    // The MD5 covers the item id, the recipient and the
                                                    // message text, so the same item, recipient and text
                                                    // always give the same hash.
                                                    logContentMd5 = Security.GetMD5(drsend["XMID"].ToString() + sendUser + Content, "utf-8");
                                                    // Each entry gets a new LOGID and STATUS "0". ID is
                                                    // the item's XMID, and CHANNELID and TEMPLATEID come
                                                    // from the recipient row.
                                                    InitWaringLog(this.DataProvider, new BFV10_WARNING_LOGInfo()
                                                    {
                                                        LOGID = GenerateTimestampId(),
                                                        ID = dr["XMID"].ToString(),
                                                        SYSID = "0",
                                                        DJSJ = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                        LOG_CONTENT = Content,
                                                        LOG_CONTENT_MD5 = logContentMd5,
                                                        CHANNELID = drsend["CHANNELID"].ToString(),
                                                        TEMPLATEID = drsend["TEMPLATEID"].ToString(),
                                                        SENDUSERS = sendUser,
                                                        STATUS = "0"
                                                    });                                
                                                }

                                            }
                                            #endregion

                                            #region 发送人为固定string
                                            // The fixed SENDUSERS string is stored as a single
                                            // recipient value without being split.
                                            if (!string.IsNullOrEmpty(drsend["SENDUSERS"].ToString()))
                                            {
                                                string sendUser = drsend["SENDUSERS"].ToString();
                                                logContentMd5 = Security.GetMD5(drsend["XMID"].ToString() + sendUser + Content, "utf-8");
                                                InitWaringLog(this.DataProvider, new BFV10_WARNING_LOGInfo()
                                                {
                                                    LOGID = GenerateTimestampId(),
                                                    ID = dr["XMID"].ToString(),
                                                    SYSID = "0",
                                                    DJSJ = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                    LOG_CONTENT = Content,
                                                    LOG_CONTENT_MD5 = logContentMd5,
                                                    CHANNELID = drsend["CHANNELID"].ToString(),
                                                    TEMPLATEID = drsend["TEMPLATEID"].ToString(),
                                                    SENDUSERS = sendUser,
                                                    STATUS = "0"
                                                });           
                                            }
                                            #endregion
                                               
                                        }
                                    }
                                    catch (WebException webex)
                                    {
                                        warningInfo.Error("BFV10预警信息生成失败", webex);
                                    }


                                }
                                catch (WebException ex)
                                {
                                    warningInfo.Error("BFV10预警推送失败", ex);
                                }
                                #endregion

                            }

                            // INX numbers the results per item and date: the next index is the
                            // current maximum plus one, and NVL turns "no rows" into 0, so the
                            // first index is 1. Example: if INX 1 to 3 exist for this item and RQ,
                            // the new row gets 4. RQ must be text in YYYY-MM-DD form for TO_DATE.
                            string strMAX = "SELECT NVL(MAX(INX),0) FROM BFDATACHECK WHERE XMID=" + dr["XMID"].ToString() + " AND RQ=TO_DATE('" + RQ.Replace("'", "''") + "','YYYY-MM-DD')";
                            DataTable dtmax = this.DataProvider.ExecuteTable(strMAX, null);
                            int inx = 1;
                            // inx stays 1 only if the query returns null or no rows.
                            if (dtmax != null && dtmax.Rows.Count > 0) inx = Convert.ToInt32(dtmax.Rows[0][0].ToString()) + 1;
                            string strinsert = "INSERT INTO BFDATACHECK(RQ,INX,XMID,FDBH,GHDW,DATAA,DATAB,STATUS,NAME,EXECTIME,GROUPNAME,GROUPTITLE) VALUES(";
                            // XMID and FDBH are written as bare numeric literals, so FDBH must be
                            // numeric (the fallback is -1). GHDW and the other text fields are
                            // quoted with doubled quotes. isSucess stores 1 for a match and 0 for
                            // a mismatch.
                            strinsert = strinsert + "TO_DATE('" + RQ.Replace("'", "''") + "','YYYY-MM-DD')," + inx.ToString() + "," + dr["XMID"].ToString() + "," + FDBH + ",'" + GHDW.Replace("'", "''") + "'";
                            strinsert = strinsert + ",'" + DataA.Replace("'", "''") + "','" + DataB.Replace("'", "''") + "'," + isSucess + ",'" + dc.ColumnName.Replace("'", "''") + "'," + SYSDATE(this.DataProvider) + ",'" + GROUPName.Replace("'", "''") + "','" + GROUPTitle.Replace("'", "''") + "')";
                            // One BFDATACHECK row is written for every compared cell, whether or
                            // not it matched.
                            this.DataProvider.ExecuteNonQuery(strinsert, null);
                            iCount++;
                    

                                #endregion
                        }


                    }
                    // The last execution time is stamped only after every comparison of this item
                    // completes. An exception skips this line, so the item stays due on the next
                    // run.
                    this.UpdateLastExecTime(this.DataProvider, dr["XMID"].ToString());
                }
                catch (Exception ex)
                {
                    // A failing item is logged and the loop continues with the next one.
                    bfLog.Error(ex);
                    continue;
                }
            }
           

            return bIsSucess;
        }

        /// <summary>
        /// Static entry point for WarningMessageNew, with the same pattern: a fresh manager, and on
        /// exception the message goes to rMsg, the error is logged and false is returned.
        /// </summary>
        public static bool S_WarningMessageNew(ref string rMsg)
        {
            try
            {
                AutoServiceManager autoServiceManager = new AutoServiceManager();
                return autoServiceManager.WarningMessageNew(ref rMsg);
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
