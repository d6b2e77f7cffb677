/*
 * Maps one row of the BFV10_SERVER_LIST table: ID is the key, and the other properties describe a
 * service entry by name, IP address, port and update time. As in the other entity classes, every
 * column is exposed as a string property over a private field. The attributes record the table
 * name and Oracle column types, and no conversion or validation happens in this class.
 */
using System; 
using DataProvider;


namespace lorlatro.AutoManager
{
    /// <summary>
    /// 实体类BFV10_SERVER_LISTInfo 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    [ModelDescription(TableName = "BFV10_SERVER_LIST")]
    public class BFV10_SERVER_LISTInfo
    {
        #region ID 属性注释
        /// <summary>
        /// ID
        /// </summary>
        [OracleDbType("NUMBER")]
        [PrimaryKey]
        public string ID { get { return _id; } set { _id = value; } }
        private string _id;
        #endregion

        #region SERVICE_NAME 属性注释
        /// <summary>
        /// 服务名
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string SERVICE_NAME { get { return _service_name; } set { _service_name = value; } }
        private string _service_name;
        #endregion

        #region IP 属性注释
        /// <summary>
        /// IP地址
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string IP { get { return _ip; } set { _ip = value; } }
        private string _ip;
        #endregion

        #region PORT 属性注释

        /// <summary>
        /// PORT is a VARCHAR2 column kept as text such as "8080". Any numeric range check on it has
        /// to be done by the caller.
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string PORT { get { return _port;} set { _port = value; } }
        private string _port;
        #endregion

        #region UPDATE_TIME 属性注释
        /// <summary>
        /// 更新时间
        /// </summary>
        [OracleDbType("DATE")]
        public string UPDATE_TIME { get { return _update_time;} set { _update_time = value; } }
        /// <summary>
        /// UPDATE_TIME is a DATE column held as a string, so its text format is whatever the code
        /// filling it writes. Nothing here parses it.
        /// </summary>
        private string _update_time;
        #endregion

      
        /// <summary>
        /// 初始化一个新的实体 BFV10_SERVER_LISTInfo
        /// </summary>
        public BFV10_SERVER_LISTInfo()
        { }

        /// <summary>
        /// 初始化一个新的实体 BFV10_SERVER_LISTInfo
        /// </summary>
        public BFV10_SERVER_LISTInfo(string pk_ID)
        {
            // Only ID is assigned. SERVICE_NAME, IP, PORT and UPDATE_TIME remain null.
            this.ID = pk_ID;
        }
    }
}
