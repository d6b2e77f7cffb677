/*
 * Provides the shared base for data managers. It holds a lazily built IDataProvider from app
 * settings, the DAO taken from it, transaction calls that pass straight to the provider, and
 * generic helpers that read, count, insert, update and delete model objects. Managers made with
 * GetManager receive this instance's provider through their internal constructor, and only that
 * path sets dao. It also builds SQL fragments that vary by database, detected from the provider's
 * class name, and keeps per-table counters in bhzt. It caches objects in the ASP.NET runtime cache
 * and loads SYSTEMINFO rows with a decrypted password.
 */
using CacheLibrary;
using DataProvider;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Caching;

namespace lorlatro.AutoManager
{
    /// <summary>
    /// GetCurrentDbType returns these members, and GetSysteminfo defaults DB_TYPE to "3", the
    /// number given to Oracle here.
    /// </summary>
    public enum DbType
    {
        MySql = 0,
        SqlServer = 1,
        Sqlite = 2,
        Oracle = 3,
        PostgreSQL = 4,
        PolarDB = 5,
        Sybase = 6,
        OceanBaseOdbc = 15
    }

    /// <summary>
    /// Every member has an explicit number, including the negative BFAPP, so the numbers stay fixed
    /// if members are reordered.
    /// </summary>
    public enum DbConnection
    {
        BFAPP = -1,
        BFPUB = 0,
        BFCXGL = 103,
        BFPOS = 301,
        BFB2C = 420
    }

    public enum DqLclx
    {
        Begin = 0,
        Bj = 1,
        Hq = 2,
        Pf = 3,
        Js = 4,
        Qx = 5,
        SJSP = 6,
        FW = 7
    }
    #region SYSTEMINFO
    /// <summary>
    /// GetSysteminfo fills this model by hand from a query rather than through the DAO, and puts
    /// the decrypted VAL into the plain PWD field.
    /// </summary>
    [Serializable]
    [ModelDescription(TableName = "SYSTEMINFO")]
    public class SYSTEMINFOInfo
    {
        //ID
        private string _id;
        //MC
        private string _mc;
        //VAL
        private string _val;
        //TM
        private string _tm;
        //DB_TYPE
        private string _db_type;
        //CONN_STR
        private string _conn_str;
        /// <summary>
        /// PWD
        /// </summary>
        public string PWD;

        /// <summary>
        /// ID
        /// </summary>
        [PrimaryKey]
        [OracleDbType("NUMBER")]
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// MC
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string MC
        {
            get { return _mc; }
            set { _mc = value; }
        }

        /// <summary>
        /// VAL
        /// </summary>
        [OracleDbType("RAW")]
        public string VAL
        {
            // VAL is declared RAW but typed string; GetSysteminfo decrypts the raw bytes straight
            // from the DataTable instead of using this value.
            get { return _val; }
            set { _val = value; }
        }

        /// <summary>
        /// TM
        /// </summary>
        [OracleDbType("NUMBER")]
        public string TM
        {
            get { return _tm; }
            set { _tm = value; }
        }

        /// <summary>
        /// DB_TYPE
        /// </summary>
        [OracleDbType("NUMBER")]
        public string DB_TYPE
        {
            get { return _db_type; }
            set { _db_type = value; }
        }

        /// <summary>
        /// CONN_STR
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string CONN_STR
        {
            get { return _conn_str; }
            set { _conn_str = value; }
        }


        public SYSTEMINFOInfo()
        {
        }

        public SYSTEMINFOInfo(string pk_ID)
        {
            ID = pk_ID;
        }
    }
    #endregion
    /// <summary>
    /// Subclasses need a non-public constructor taking IDataProvider, since GetManager searches
    /// only non-public instance constructors.
    /// </summary>
    public abstract class ManagerBase
    {
        /// <summary>
        /// DAO对象
        /// </summary>
        public DAO dao;

        /// <summary>
        /// 给子类使用的DataProvider对象
        /// </summary>
        private IDataProvider _dataProvider;

        #region 重载继承DataProvider属性
        protected IDataProvider DataProvider
        {
            get
            {
                // The provider is built on first read from the USER, PWD, ConnectionString and
                // DBType settings and then reused; when the internal constructor has preset the
                // field, those settings are never read.
                if (_dataProvider == null)
                {
                    string strUser = ConfigurationManager.AppSettings["USER"];
                    string strPwd = ConfigurationManager.AppSettings["PWD"];
                    string strConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                    string dbType = ConfigurationManager.AppSettings["DBType"];
                    ConfigInfo configinfo = new ConfigInfo()
                    {
                        appKey = "",
                        companyCode = "",
                        CONN_STR = strConnectionString,
                        DB_TYPE = dbType,
                        ID = "",
                        MC = strUser,
                        PWD = strPwd,
                        isSaasVersion = false
                    };
                    _dataProvider = BaseClass.GetDataprovider(configinfo);
                }
                return _dataProvider;
            }
        }

        /// <summary>
        /// Reads the same settings as DataProvider but returns a new provider on every call and
        /// leaves the cached one untouched.
        /// </summary>
        protected IDataProvider InitNewDataProvider()
        {
            string strUser = ConfigurationManager.AppSettings["USER"];
            string strPwd = ConfigurationManager.AppSettings["PWD"];
            string strConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            string dbType = ConfigurationManager.AppSettings["DBType"];
            ConfigInfo configinfo = new ConfigInfo()
            {
                appKey = "",
                companyCode = "",
                CONN_STR = strConnectionString,
                DB_TYPE = dbType,
                ID = "",
                MC = strUser,
                PWD = strPwd,
                isSaasVersion = false
            };
            return BaseClass.GetDataprovider(configinfo);
        }
        #endregion

        /// <summary>
        /// 缓存对象
        /// </summary>
        protected CacheLib Cache = new CacheLib();

        /// <summary>
        /// Starts as "0"; only the internal constructor changes it, based on the SCNAME setting.
        /// </summary>
        public string ContractFDBH = "0";

        /// <summary>
        /// DES key bytes passed to DesDecrypt in GetSysteminfo.
        /// </summary>
        private byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };


        /// <summary>
        /// Leaves dao and the provider field unset. Helpers that use dao need the internal
        /// constructor, while InsertObject works once DataProvider has been read.
        /// </summary>
        public ManagerBase()
        {

        }

        internal ManagerBase(IDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
            //测试模式，不启动事务
            if (ConfigurationManager.AppSettings["testmodel"].ToUpper() == "TRUE")
            {
                _dataProvider.HasTransaction(false);
            }
            dao = dataProvider.GetDao();

            var sc_name = ConfigurationManager.AppSettings["SCNAME"];
            //内销合同保证金开关
            if (sc_name == "ZALVEVO")
            {
                ContractFDBH = "3";
            }
            else
            {
                ContractFDBH = "0";
            }
        }


        //测试模式，不启动事务
        public static bool Testmodel
        {
            get
            {
                // Reads the setting afresh on each access, so it throws when the setting is
                // absent.
                if (ConfigurationManager.AppSettings["testmodel"].ToUpper() == "TRUE")
                    return true;
                else
                    return false;
            }

        }

        protected ManagerBase GetManager(Type typeDao)
        {
            // Passes this manager's provider, building it if needed, into the new manager, so both
            // share one provider and any transaction begun on it.
            return (ManagerBase)Activator.CreateInstance(typeDao, BindingFlags.NonPublic | BindingFlags.Instance,
             null, new object[] { DataProvider }, null);
        }

        protected Manager GetManager<Manager>() where Manager : ManagerBase
        {
            return (Manager)Activator.CreateInstance(typeof(Manager), BindingFlags.NonPublic | BindingFlags.Instance,
             null, new object[] { DataProvider }, null);
        }
        /// <summary>
        /// BeginTransaction
        /// </summary>
        public void BeginTransaction()
        {
            // These calls act on the shared provider, so they cover every manager created from
            // this one through GetManager.
            DataProvider.BeginTransaction();

        }

        /// <summary>
        /// BeginTransaction
        /// </summary>
        public void BeginTransaction(int time)
        {
            // The overloads pass time, and optionally an isolation level, to the provider
            // unchanged.
            DataProvider.BeginTransaction(time);
        }


        /// <summary>
        /// BeginTransaction
        /// </summary>
        public void BeginTransaction(int time, IsolationLevel iso)
        {
            DataProvider.BeginTransaction(time, iso);
        }

        /// <summary>
        /// CommitTransaction
        /// </summary>
        public void CommitTransaction()
        {
            DataProvider.CommitTransaction();

        }

        /// <summary>
        /// AbortTransaction
        /// </summary>
        public void AbortTransaction()
        {
            DataProvider.AbortTransaction();

        }

        /// <summary>
        /// 取得一张表的一个流水号
        /// </summary>
        /// <param name="TblName">表名</param>
        /// <returns>最大的Jlbh</returns>
        protected string UpdateBHZT(string TblName)
        {
            // Upper-casing makes "ord" and "ORD" share the counter row ORD, and doubling single
            // quotes keeps the name inside the SQL string literal.
            TblName = TblName.ToUpper().Replace("'", "''");
            // Oracle MERGE on dual: an existing row has rec_num raised by one and a missing row
            // starts at 1, so the first call for a table gives "1" and the next gives "2".
            string sql = @"merge into bhzt t1
                                        using (select '" + TblName + @"' tblname from dual) t2
                                        on (t1.tblname = t2.tblname)
                                        when matched then
                                          update set t1.rec_num = t1.rec_num + 1
                                        when not matched then
                                          insert (t1.tblname,t1.rec_num) values(t2.tblname, '1') ";

            DataProvider.ExecuteNonQuery(sql);

            string sql1 = @"select rec_num from bhzt where tblname='" + TblName + @"'";


            // The MERGE guarantees the row exists, so Rows[0] is present; the value read back is
            // the counter after this call's increment.
            return DataProvider.ExecuteTable(sql1).Rows[0][0].ToString();
        }
        /// <summary>
        /// 将查询结果的datatable转换成相应的输出对象
        /// dt.Rows.Count = 0 时，返回空List
        /// dt中字段不在Info类中时，忽略
        /// Info中字段在dt中没有时，忽略
        /// 若某值不能转换成类中需要的数据类型时，抛出异常
        /// 时间格式请在dal层的sql语句里转换
        /// </summary>
        /// <typeparam name="T">Info类型</typeparam>
        /// <param name="dt">dt数据</param>
        /// <returns>返回list</returns>
        public List<T> ConvertToModel<T>(DataTable dt) where T : new()
        {
            List<T> TList = new List<T>();
            Type TType = typeof(T);
            string PropertyName = "";
            foreach (DataRow dr in dt.Rows)
            {
                T TModel = new T();
                PropertyInfo[] PropertyCol = TModel.GetType().GetProperties();
                foreach (PropertyInfo pInfo in PropertyCol)
                {
                    PropertyName = pInfo.Name;
                    if (dt.Columns.Contains(PropertyName))
                    {
                        if (!pInfo.CanWrite)
                            continue;
                        object value = dr[PropertyName];
                        // A DBNull leaves the value the constructor gave. Other values go through
                        // Convert.ChangeType with the current culture, so a numeric 12 becomes
                        // "12" in a string property.
                        if (value != DBNull.Value)
                            pInfo.SetValue(TModel, Convert.ChangeType(value, pInfo.PropertyType, CultureInfo.CurrentCulture), null);
                    }
                }
                TList.Add(TModel);
            }
            return TList;
        }

        /// <summary>
        /// 通过Info执行表的单条查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public List<T> GetObjectList<T>(T obj) where T : class
        {
            List<T> list = new List<T>();
            // Elements are cast with as, so one that is not a T is added as null instead of
            // throwing.
            object[] objs = dao.SelectList(obj);
            foreach (object obj1 in objs)
            {
                list.Add(obj1 as T);
            }
            return list;
        }

        public List<T> GetObjectList<T>(int pageIndex, int pageSize, T obj) where T : class
        {
            List<T> list = new List<T>();
            // The DAO takes pageSize before pageIndex, the reverse of this method's parameter
            // order.
            object[] objs = dao.SelectList(pageSize, pageIndex, obj);
            foreach (object obj1 in objs)
            {
                list.Add(obj1 as T);
            }
            return list;
        }

        public int GetListCnt<T>(T obj) where T : class
        {
            int cnt = 0;
            cnt = dao.SelectCnt(obj);
            return cnt;
        }

        /// <summary>
        /// 通过Info执行表的单条查询
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public T GetObject<T>(T obj) where T : class
        {
            T t = null;
            object[] objs = dao.SelectList(obj);
            // Returns the first element, or null when nothing matches; further matches are
            // ignored.
            if (objs.Length > 0) t = objs[0] as T;
            return t;
        }

        /// <summary>
        /// 判断表中是否存在这条数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool IsExistObject<T>(T obj) where T : class
        {
            bool result = false;
            // Existence is decided through GetObject, which fetches the full match list.
            T t = GetObject(obj);
            if (t != null) result = true;
            return result;
        }

        /// <summary>
        /// 插入一条数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int InsertObject<T>(T obj) where T : class
        {
            int result = 0;
            // Takes a new DAO from the provider field instead of the shared dao, so the field must
            // already be set, either by the internal constructor or by an earlier read of
            // DataProvider.
            var dao = this._dataProvider.GetDao();
            result = dao.Insert(obj);
            return result;
        }

        /// <summary>
        /// 修改表的一条数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int UpdateObject<T>(T obj) where T : class
        {
            int result = 0;
            result = dao.Update(obj);
            return result;
        }


        /// <summary>
        /// 删除表的一条数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int DeleteObject<T>(T obj) where T : class
        {
            int result = 0;
            result = dao.Delete(obj);
            return result;
        }

        /// <summary>
        /// 判断是否存在，返回status
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool IsExistRturnStatus<T>(T info, ref string status) where T : class
        {
            status = "";
            // The result must contain a status column. Its first-row value comes back through the
            // ref parameter, and status stays empty when no row matches.
            DataTable dt = dao.Select(info);
            if (dt.Rows.Count > 0)
            {
                status = dt.Rows[0]["status"].ToString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取数据库类型
        /// </summary>
        /// <param name="dataProvider"></param>
        /// <returns></returns>
        public string SYSDATE(IDataProvider dataProvider)
        {
            // MySQL and OceanBase get SYSDATE() and all other detected types get the bare keyword,
            // each with a trailing space for concatenation.
            if (GetCurrentDbType(dataProvider) == DbType.MySql || GetCurrentDbType(dataProvider)==DbType.OceanBaseOdbc)
            {
                return "SYSDATE() ";
            }
            return "SYSDATE ";
        }

        public string AddDays(IDataProvider dataProvider, string days)
        {
            // MySQL and OceanBase get a local date computed here and quoted as 'yyyy-MM-dd',
            // dropping the time. Others get SYSDATE followed by days as written, so days must
            // carry its sign: "-1" gives SYSDATE-1 and "+2" gives SYSDATE+2.
            if (GetCurrentDbType(dataProvider) == DbType.MySql || GetCurrentDbType(dataProvider) == DbType.OceanBaseOdbc)
            {
                string str = "'";
                DateTime now = DateTime.Now;
                now = now.AddDays(double.Parse(days));
                return str + now.ToString("yyyy-MM-dd") + "'";
            }
            return "SYSDATE"+days.ToString();
        }

        public string AddSeconds(IDataProvider dataProvider, string date, string seconds)
        {
            // Only MySQL uses ADDDATE; OceanBase and the rest use day fractions, e.g. date "x" and
            // seconds "30" give "x + 30 / (24 * 3600)", since a day is 86400 seconds.
            if (GetCurrentDbType(dataProvider) == DbType.MySql)
            {
                return "ADDDATE(" + date + ", INTERVAL " + seconds + " SECOND)";
            }
            return date + " + " + seconds + " / (24 * 3600)";
        }

        public DbType GetCurrentDbType(IDataProvider dataProvider)
        {
            string type = dataProvider.GetType().Name;
            return GetCurrentDbType(type);
        }

        public DbType GetCurrentDbType(string providerName)
        {
            DbType dbtype;
            // Tests run in this order on the upper-cased class name and the first substring match
            // wins; a name matching none, an Oracle provider included, maps to Oracle.
            if (providerName.ToUpper().Contains("SQLSERVER"))
            {
                dbtype = DbType.SqlServer;
            }
            else if (providerName.ToUpper().Contains("MYSQL"))
            {
                dbtype = DbType.MySql;
            }
            else if (providerName.ToUpper().Contains("SQLITE"))
            {
                dbtype = DbType.Sqlite;
            }
            else if (providerName.ToUpper().Contains("POSTGRESQL"))
            {
                dbtype = DbType.PostgreSQL;
            }
            else if (providerName.ToUpper().Contains("POLARDB"))
            {
                dbtype = DbType.PolarDB;
            }
            else if (providerName.ToUpper().Contains("SYBASE"))
            {
                dbtype = DbType.Sybase;
            }
            else if (providerName.ToUpper().Contains("OCEANBASEODBC"))
            {
                dbtype = DbType.OceanBaseOdbc;
            }
            else
                dbtype = DbType.Oracle;

            return dbtype;
        }

        #region Cache
        /// <summary>
        /// 添加Cache (默认过期时间10分钟)
        /// </summary>
        /// <param name="key"></param>
        /// <param name="cacheDependency"></param>
        /// <param name="timeout"></param>
        /// <param name="obj"></param>
        /// <param name="values"></param>
        public static void AddCache(string key, CacheDependency cacheDependency, int? timeout, object obj, params string[] values)
        {
            // A null obj is not cached and nothing is reported.
            if (obj == null || System.Web.HttpRuntime.Cache == null)
                return;

            // Values are joined with underscores and appended directly to key, so key "u" with
            // values "1" and "2" becomes "u1_2"; GetCache must be given the same pieces.
            key = key + string.Join("_", values);
            // Cache.Add leaves an existing item in place rather than replacing it, so the old
            // entry is removed first.
            if (System.Web.HttpRuntime.Cache[key] != null)
            {
                System.Web.HttpRuntime.Cache.Remove(key);
            }

            // timeout is in minutes and defaults to 10 when null; expiry is absolute from now in
            // UTC, with no sliding renewal.
            double time = timeout.HasValue ? timeout.Value : 10;
            DateTime absoluteExpiration = DateTime.UtcNow.AddMinutes(time);
            System.Web.HttpRuntime.Cache.Add(key, obj, cacheDependency, absoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, CacheItemPriority.High, null);
        }

        /// <summary>
        /// 获取 Cache
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static T GetCache<T>(string key, params string[] values) where T : class
        {
            if (System.Web.HttpRuntime.Cache == null)
                return null;

            key = key + string.Join("_", values);
            // Gives null when the key is missing, has expired, or holds an object that is not a T.
            return System.Web.HttpRuntime.Cache[key] as T;
        }
        #endregion
        public SYSTEMINFOInfo GetSysteminfo(string id)
        {
            // Uses the APPUSER and APPPWD settings instead of USER and PWD, and builds a new
            // provider on every call.
            string strUser = ConfigurationManager.AppSettings["APPUSER"];
            string strPwd = ConfigurationManager.AppSettings["APPPWD"];
            string strConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            string dbType = ConfigurationManager.AppSettings["DBType"];
            ConfigInfo configinfo = new ConfigInfo()
            {
                appKey = "",
                companyCode = "",
                CONN_STR = strConnectionString,
                DB_TYPE = dbType,
                ID = "",
                MC = strUser,
                PWD = strPwd,
                isSaasVersion = false
            };
            IDataProvider DataProvider = BaseClass.GetDataprovider(configinfo);

            string strSql = " select * from SYSTEMINFO ";
            // Loads the whole table and filters in memory; id is spliced into a DataTable.Select
            // expression, e.g. 5 gives ID=5, so it must form a valid expression.
            DataTable dt = DataProvider.ExecuteTable(strSql);

            DataRow[] drs = dt.Select("ID=" + id);
            if (drs.Length == 0)
            {
                return null;
            }
            DataTable dtsys = drs.CopyToDataTable();

            SYSTEMINFOInfo ssinfo = new SYSTEMINFOInfo();

            //加载系统信息
            ssinfo.ID = id;
            ssinfo.MC = dtsys.Rows[0]["MC"].ToString();
            ssinfo.VAL = dtsys.Rows[0]["VAL"].ToString();

            // CONN_STR and DB_TYPE are optional columns that become empty strings when absent.
            ssinfo.CONN_STR = dtsys.Columns.Contains("CONN_STR") ? dtsys.Rows[0]["CONN_STR"].ToString() : "";
            ssinfo.DB_TYPE = dtsys.Columns.Contains("DB_TYPE") ? dtsys.Rows[0]["DB_TYPE"].ToString() : "";
            // VAL must come back as a byte array. It is DES-decrypted with Keys, decoded with the
            // system default encoding, and stripped of trailing NUL padding and then surrounding
            // whitespace to give PWD.
            byte[] bSrcOld = (byte[])dtsys.Rows[0]["VAL"];

            byte[] bSrc = BaseUtilsNew.Security.DesDecrypt(Keys, bSrcOld);

            ssinfo.PWD = Encoding.Default.GetString(bSrc).TrimEnd('\0');
            ssinfo.PWD = ssinfo.PWD.Trim();

            if (string.IsNullOrEmpty(ssinfo.DB_TYPE))
            {
                ssinfo.DB_TYPE = "3";
            }
            return ssinfo;
        }

        /// <summary>
        /// A single log writer named manager is shared by all managers through this static field.
        /// </summary>
        protected static BFLogFactory.LogWriter bfLog = new BFLogFactory.LogWriter("manager");
    }
}
