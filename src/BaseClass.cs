/*
 * Creates database provider objects and manager instances by reflection. A ConfigInfo's DB_TYPE
 * code picks a provider class name in the DataProvider assembly. InitProvider then builds a
 * connection string from the server text, the credentials and app settings, chosen by database
 * kind and by the SaaS and config-center flags. InitProviderNew instead takes both the name and
 * the string from DataProviderConfigInfo's own methods. In both cases the provider is created
 * through its constructor that takes one string, and GetManager hands that provider to a manager's
 * non-public constructor.
 */
using System;
using DataProvider;
using System.Configuration;
using System.Web;
using System.Data;
using CacheLibrary;
using System.Reflection;

namespace lorlatro.AutoManager
{
    /// <summary>
    /// 数据库连接信息
    /// </summary>
    public class DbConnectionInfo
    {
        /// <summary>
        /// 数据源
        /// </summary>
        public string dsn;
        /// <summary>
        /// 用户名
        /// </summary>
        public string mc;
        /// <summary>
        /// 密码
        /// </summary>
        public string psw;
    }
    public class BaseClass
    {
        public static string AppDSN = "";
        public static string Dateformat;

        private static object lockObj = new object();
        /// <summary>
        /// DB_TYPE maps "0" to MySQL, "1" to SQL Server, "4" to PostgreSQL, "5" to PolarDB Oracle
        /// and "15" to OceanBase ODBC; "2" leaves the name empty, and any other code, such as "3",
        /// falls to the Oracle provider.
        /// </summary>
        public static IDataProvider GetDataprovider(ConfigInfo bfplatConfigInfo)
        {           
            string providerName = "";
            if (bfplatConfigInfo.DB_TYPE == "0")
                providerName = "DataProvider.MySqlDataProvider";
            else if (bfplatConfigInfo.DB_TYPE == "1")
                providerName = "DataProvider.SqlServerDataProvider";
            else if (bfplatConfigInfo.DB_TYPE == "2")
                providerName = "";
            else if (bfplatConfigInfo.DB_TYPE == "4")
                providerName = "DataProvider.PostgreSqlDataProvider";
            else if (bfplatConfigInfo.DB_TYPE == "5")
                providerName = "DataProvider.PolarDBOracleProvider";
            else if (bfplatConfigInfo.DB_TYPE == "15")
                providerName = "DataProvider.OceanBaseOdbcDataProvider";
            else
                 providerName = "DataProvider.OracleDataProvider";            
            // The same DB_TYPE string is parsed into the DbType enum, so a non-numeric code passes
            // the Oracle branch and then throws FormatException in int.Parse.
            return InitProvider(new DataProviderConfigInfo
             {
                 CONNSTR = bfplatConfigInfo.CONN_STR,
                 USER = bfplatConfigInfo.MC,
                 PWD = bfplatConfigInfo.PWD,
                 dbType = (DbType)int.Parse(bfplatConfigInfo.DB_TYPE),
                 providerName = providerName,
                 isSaasVersion = bfplatConfigInfo.isSaasVersion,
                 isConfigCenter=bfplatConfigInfo.isConfigCenter
             });
            
        }
        /// <summary>
        /// Same mapping as GetDataprovider, but the result goes to InitProviderNew.
        /// </summary>
        public static IDataProvider GetDataproviderNew(ConfigInfo bfplatConfigInfo)
        {
            string providerName = "";
            if (bfplatConfigInfo.DB_TYPE == "0")
                providerName = "DataProvider.MySqlDataProvider";
            else if (bfplatConfigInfo.DB_TYPE == "1")
                providerName = "DataProvider.SqlServerDataProvider";
            else if (bfplatConfigInfo.DB_TYPE == "2")
                providerName = "";
            else if (bfplatConfigInfo.DB_TYPE == "4")
                providerName = "DataProvider.PostgreSqlDataProvider";
            else if(bfplatConfigInfo.DB_TYPE == "5")
                providerName = "DataProvider.PolarDBOracleProvider";
            else if (bfplatConfigInfo.DB_TYPE == "15")
            {
                providerName = "DataProvider.OceanBaseOdbcDataProvider";
                // For OceanBase ODBC the login name and password are cleared on the caller's own
                // ConfigInfo object, so they stay empty for any later use of it.
                bfplatConfigInfo.MC = "";
                bfplatConfigInfo.PWD = "";
            }
            else
                providerName = "DataProvider.OracleDataProvider";
            return InitProviderNew(new DataProviderConfigInfo
            {
                CONNSTR = bfplatConfigInfo.CONN_STR,
                USER = bfplatConfigInfo.MC,
                PWD = bfplatConfigInfo.PWD,
                dbType = (DbType)int.Parse(bfplatConfigInfo.DB_TYPE),
                providerName = providerName,
                isSaasVersion = bfplatConfigInfo.isSaasVersion,
                isConfigCenter = bfplatConfigInfo.isConfigCenter
            });
        }
        /// <summary>
        /// DSNstr has three shapes. With a ';' after the first character, each ';'-separated
        /// host,port[,service] entry becomes one ADDRESS, entries with fewer than two parts are
        /// skipped, and the service name comes from the last entry with a third part:
        /// "h1,1521;h2,1521,orcl" gives two addresses and SERVICE_NAME orcl. Otherwise a ',' means
        /// one host,port,service triple, and a missing third part throws IndexOutOfRangeException.
        /// Anything else is used as the data source as it is.
        /// </summary>
        private static string GetORACLEConnstr(string DSNstr, string user, string pwd)
        {
            string pool = System.Configuration.ConfigurationManager.AppSettings["POOL"];
            string nmyConnstring = "data source=";
            if (DSNstr.IndexOf(';') > 0)
            {
                string Sour = "";
                string[] sourStrings = DSNstr.Split(';');
                nmyConnstring = nmyConnstring + " (DESCRIPTION =(ADDRESS_LIST =";
                for (int i = 0; i < (sourStrings.Length); i++)
                {
                    string[] sour1 = sourStrings[i].Split(',');
                    if (sour1.Length > 1)
                    {
                        string HOST = sour1[0];
                        string PORT = sour1[1];
                        if (sour1.Length == 3)
                        {
                            Sour = sour1[2];
                        }
                        nmyConnstring = nmyConnstring + "      (ADDRESS = (PROTOCOL = TCP)(HOST = "
                            + HOST + ")(PORT = " + PORT + "))";
                    }
                }
                nmyConnstring = nmyConnstring + ")(CONNECT_DATA =      (SERVICE_NAME = "
                        + Sour + ")));";
            }
                
            else
            {
                if (DSNstr.IndexOf(',') > 0)
                {
                    string[] sour = DSNstr.Split(',');
                    string HOST = sour[0];
                    string PORT = sour[1];
                    string serverInfo = sour[2];
                    nmyConnstring = nmyConnstring + "(DESCRIPTION =(ADDRESS_LIST =      (ADDRESS = (PROTOCOL = TCP)(HOST = "
                        + HOST + ")(PORT = " + PORT + ")))(CONNECT_DATA =      (SERVICE_NAME = "
                        + serverInfo + ")));";
                }
                else
                {
                    nmyConnstring = nmyConnstring + DSNstr + "; ";
                }
            }
            // The POOL app setting is appended as it is after the credentials; a missing setting
            // adds nothing.
            nmyConnstring = nmyConnstring + "user id=" + user + ";" + "Password=" + pwd + ";";
            nmyConnstring = nmyConnstring + pool;
            return nmyConnstring;
        }



        /// <summary>
        /// 取得Database提供者对象
        /// </summary>
        public static IDataProvider InitProviderNew(DataProviderConfigInfo dataProviderConfigInfo)
        {
            // Both the class name and the connection string come from GetProviderName and
            // GetConnectionString rather than from the fields, and no app settings are read here.
            string providerName = dataProviderConfigInfo.GetProviderName();
            // The type is looked up by name in the DataProvider assembly; an unknown name makes
            // GetType return null, and the next line then throws.
            Type t = Type.GetType(providerName + ",DataProvider");
            ConstructorInfo ci = t.GetConstructor(new Type[] { typeof(string) });
            object[] arrCtorParam = new object[] { dataProviderConfigInfo.GetConnectionString() };
            return (IDataProvider)ci.Invoke(arrCtorParam);
        }
        /// <summary>
        /// 取得Database提供者对象
        /// </summary>
        public static IDataProvider InitProvider(DataProviderConfigInfo dataProviderConfigInfo)
        {
            string providerName = dataProviderConfigInfo.providerName;
            Type t = Type.GetType(providerName + ",DataProvider");

            string appsever = "";
            bool isMysqlPostgre = true;

            // With no CONNSTR, the SERVER app setting supplies the server text and isMysqlPostgre
            // becomes false; only the OceanBase branch reads that flag.
            if (dataProviderConfigInfo.CONNSTR == ""||string.IsNullOrEmpty(dataProviderConfigInfo.CONNSTR))
            {
                appsever = System.Configuration.ConfigurationManager.AppSettings["SERVER"];
                isMysqlPostgre=false;
            }
            else
            {
                appsever = dataProviderConfigInfo.CONNSTR;
            }
                
            string str = "";
            // In SaaS mode CONNSTR is used directly even when it was empty and SERVER was read;
            // PolarDB and PostgreSQL get the user as SearchPath without a user id, all others get
            // user id and password.
            if (dataProviderConfigInfo.isSaasVersion)
            {
                if (dataProviderConfigInfo.dbType == DbType.PolarDB || dataProviderConfigInfo.dbType == DbType.PostgreSQL)
                {
                    str = dataProviderConfigInfo.CONNSTR + ";password=" + dataProviderConfigInfo.PWD + ";SearchPath=" + dataProviderConfigInfo.USER;
                }
                else
                    str = dataProviderConfigInfo.CONNSTR + ";user id=" + dataProviderConfigInfo.USER + ";password=" + dataProviderConfigInfo.PWD;
            }
            else
            {
                // The server text is split as host,port,database, so "dbhost,5432,appdb" gives
                // Server dbhost, Port 5432 and Database appdb; a set LOGINUSER becomes the login,
                // while USER stays the schema in SearchPath.
                if (providerName.ToLower().Contains("polardboracleprovider") || providerName.ToLower().Contains("postgresqldataprovider"))
                {
                    string pool = System.Configuration.ConfigurationManager.AppSettings["POOL"];
                    string LOGINUSER = System.Configuration.ConfigurationManager.AppSettings["LOGINUSER"];
                    //默认为模式名
                    if (string.IsNullOrEmpty(LOGINUSER))
                    {
                        LOGINUSER = dataProviderConfigInfo.USER;
                    }
                    str = "";
                    string[] sour = appsever.Split(',');
                    string Host = sour[0];
                    string Port = sour[1];
                    string Database = sour[2];
                    str = str + "Server=" + Host + ";Port=" + Port + ";Database=" + Database + ";User Id=" + LOGINUSER + ";Password=" + dataProviderConfigInfo.PWD + ";SearchPath=" + dataProviderConfigInfo.USER + ";";
                }
                else if (providerName.ToLower().Contains("mysql"))
                {
                    string pool = System.Configuration.ConfigurationManager.AppSettings["POOL"];
                    // CHARSET defaults to utf8, and POOL is appended at the end of the MySQL
                    // string.
                    string CHARSET = System.Configuration.ConfigurationManager.AppSettings["CHARSET"];  
                    if (string.IsNullOrEmpty(CHARSET))
                    {
                        CHARSET = "utf8";
                    }
                    str = "";
                    string[] sour = appsever.Split(',');
                    string Host = sour[0];
                    string Port = sour[1];
                    string Database = sour[2];
                    str = str + "Data Source=" + Host + ";Port=" + Port + ";Database=" + Database + ";User Id=" + dataProviderConfigInfo.USER + ";Password=" + dataProviderConfigInfo.PWD + ";charset='"+ CHARSET + "';";
                    str += pool;
                }
                else if (providerName.ToLower().Contains("oceanbaseodbc"))
                {
                    // A given CONNSTR only gets password and User appended; with the SERVER
                    // setting, POOL goes first and the host,port,database triple is expanded after
                    // it.
                    if (isMysqlPostgre)
                    {
                        str = dataProviderConfigInfo.CONNSTR + ";password=" + dataProviderConfigInfo.PWD + ";User=" + dataProviderConfigInfo.USER;
                    }
                    else
                    {
                        string pool = System.Configuration.ConfigurationManager.AppSettings["POOL"];
                        str = pool;
                        string[] sour = appsever.Split(',');
                        string Host = sour[0];
                        string Port = sour[1];
                        string Database = sour[2];

                        str = str + "Server=" + Host + ";Port=" + Port + ";Database=" + Database + ";User=" + dataProviderConfigInfo.USER + ";Password=" + dataProviderConfigInfo.PWD + ";";
                    }

                }
                else
                {
                    // All other providers, including Oracle, get their string from
                    // GetORACLEConnstr.
                    str = GetORACLEConnstr(appsever, dataProviderConfigInfo.USER, dataProviderConfigInfo.PWD);
                }

            }
            // With a config center, CONNSTR replaces whatever string the branches above built.
            if (dataProviderConfigInfo.isConfigCenter)
            {
                str = dataProviderConfigInfo.CONNSTR;
            }

           
            // The provider class needs a public constructor taking one string; otherwise
            // GetConstructor returns null and the call below throws.
            ConstructorInfo ci = t.GetConstructor(new Type[] { typeof(string) });
            object[] arrCtorParam = new object[] { str };
            return (IDataProvider)ci.Invoke(arrCtorParam);
        }

        /// <summary>
        /// 取得Manager或DAO对象
        /// </summary>
        public static object GetManagerOrDAO(Type t, IDataProvider dataProvider)
        {
            // The binding flags limit the search to non-public instance constructors, with the
            // provider as the single argument; CreateInstance throws MissingMethodException when
            // none matches.
            return Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { dataProvider }, null);
        }

        public static ManagerBase GetManager(Type typeManager, IDataProvider DB)
        {
            // The cast throws InvalidCastException when typeManager does not derive from
            // ManagerBase.
            return (ManagerBase)GetManagerOrDAO(typeManager, DB);
        }
    }
}
