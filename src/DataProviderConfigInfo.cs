/*
 * Holds the settings for one database connection and turns them into the two strings the data
 * layer needs. GetConnectionString starts from CONNSTR and appends user and password pairs only
 * when those are non-empty. GetProviderName maps the dbType value to a provider class name, with
 * Oracle as the fallback. Both methods read the private fields at call time, so set CONNSTR, USER,
 * PWD and dbType before calling them. The isSaasVersion and isConfigCenter flags default to false
 * and are not used by either method.
 */
using System;

namespace lorlatro.AutoManager
{
    public class DataProviderConfigInfo
    {

        
        private string _connStr;
        public string providerName;
        private string _UserName;
        private string _passWord;
        /// <summary>
        /// The default value of _dbType is whatever the enum's zero member is. An instance built
        /// with the parameterless constructor and never assigned dbType falls into
        /// GetProviderName's final branch unless that zero member is one of the listed types.
        /// </summary>
        private DbType _dbType;
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string CONNSTR
        {

            get { return _connStr; }
            set { _connStr = value; }
        }
        /// <summary>
        /// 用户名
        /// </summary>

        public string USER
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string PWD
        {
            get { return _passWord; }
            set { _passWord = value; }
        }
        /// <summary>
        /// 数据库类型
        /// </summary>
        public DbType dbType
        {
            get { return _dbType; }
            set { _dbType = value; }
        }

        /// <summary>
        /// Both flags start as false and are read by neither method below.
        /// </summary>
        public Boolean isSaasVersion = false;

        public Boolean isConfigCenter = false;

        /// <summary>
        /// 初始化一个新的数据库配置
        /// </summary>
        public DataProviderConfigInfo()
        {

        }
        /// <summary>
        /// 初始化一个新的数据库配置
        /// </summary>
        /// <param name="connStr">数据库连接字符串</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        /// <param name="dbType">数据库类型</param>
        public DataProviderConfigInfo(string connStr, string userName, string password, DbType dbType)
        {
            // Writes the backing fields directly. This has the same effect as going through the
            // properties, since they do nothing extra.
            _connStr = connStr;
            _UserName = userName;
            _passWord = password;
            _dbType = dbType;
        }

        /// <summary>
        /// 获取数据库链接字符串，根据数据库信息组装一个可用的数据库链接字符串
        /// </summary>
        /// <returns>数据库链接字符串</returns>
        public string GetConnectionString()
        {

            string ConnectionString = string.Empty;

            // The result starts as CONNSTR unchanged. If CONNSTR is null and neither a user nor a
            // password is set, the method returns null.
            ConnectionString = _connStr;

            // The user is appended only when non-empty. For example, CONNSTR "Data Source=X" with
            // user "u" and an empty password gives "Data Source=X;User Id=u".
            if (!string.IsNullOrEmpty(_UserName))
            {

                ConnectionString += ";User Id=" + _UserName;
            }

            // The password pair follows the user pair, so with user "u" and password "p" the
            // result ends in ";User Id=u;password=p". The separator is always added, so CONNSTR
            // should not already end in ";".
            if (!string.IsNullOrEmpty(_passWord))
            {
                ConnectionString += ";password=" + _passWord;
            }

            return ConnectionString;
        }
        /// <summary>
        /// 根据配置的数据库类型获取对应的Provider
        /// </summary>
        /// <returns>Provider名称</returns>
        public string GetProviderName()
        {

            // This local variable shadows the public providerName field. The method neither reads
            // nor updates that field.
            string providerName = string.Empty;


            if (_dbType == DbType.MySql)
            {
                providerName = "DataProvider.MySqlDataProvider";
            }
            else if (_dbType == DbType.SqlServer)
            {
                providerName = "DataProvider.SqlServerDataProvider";
            }
            else if (_dbType == DbType.Sqlite)
            {
                // Sqlite maps to an empty string rather than a provider class name. Callers must
                // handle that empty result.
                providerName = "";
            }
            else if (_dbType == DbType.PostgreSQL)
            {
                providerName = "DataProvider.PostgreSqlDataProvider";
            }
            else if (_dbType == DbType.PolarDB)
            {
                providerName = "DataProvider.PolarDBOracleProvider";
            }
            else if (_dbType == DbType.OceanBaseOdbc)
            {
                providerName = "DataProvider.OceanBaseOdbcDataProvider";
            }
            else
            {
                // Any dbType not matched above lands here, including Oracle and any value not
                // listed, so the method never returns null.
                providerName = "DataProvider.OracleDataProvider";
            }

            return providerName;
        }


    }
}
