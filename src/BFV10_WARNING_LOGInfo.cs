/*
 * Maps one row of the BFV10_WARNING_LOG table: a logged warning with its content, a hash of that
 * content, a processing status and times, and sending details (type, users, time, channel,
 * template). LOGID is the key, and every column, including the DATE and NUMBER ones, is a string
 * property over a private field. BFV10_WARNING_LOGExtInfo derives from this class and adds an int
 * TIMES field, so that subtype holds these columns plus a count.
 */
using System; 
using DataProvider;


namespace lorlatro.AutoManager
{
    /// <summary>
    /// 实体类BFV10_WARNING_LOGInfo 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    [ModelDescription(TableName = "BFV10_WARNING_LOG")]
    public class BFV10_WARNING_LOGInfo
    {

        #region LOGID 属性注释
        /// <summary>
        /// 日志ID
        /// </summary>
        [OracleDbType("VARCHAR2")]
        [PrimaryKey]
        public string LOGID { get { return _logid; } set { _logid = value; } }
        /// <summary>
        /// LOGID is the key and is a VARCHAR2 column, unlike the NUMBER keys of the other entity
        /// classes. Its values are therefore arbitrary text, not digits.
        /// </summary>
        private string _logid;
        #endregion

        #region DJSJ 属性注释

        [OracleDbType("DATE")]
        public string DJSJ { get { return _djsj; } set { _djsj = value; } }
        private string _djsj;
        #endregion

        #region ID 属性注释

        [OracleDbType("NUMBER")]
        public string ID { get { return _id; } set { _id = value; } }
        /// <summary>
        /// ID is a separate NUMBER column, not the key. Rows are identified by LOGID, so two rows
        /// may share an ID.
        /// </summary>
        private string _id;
        #endregion

        #region SYSID 属性注释
        /// <summary>
        /// 系统ID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string SYSID { get { return _sysid; } set { _sysid = value; } }
        private string _sysid;
        #endregion

        #region LOG_CONTENT 属性注释
        /// <summary>
        /// 日志内容
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string LOG_CONTENT { get { return _log_content; } set { _log_content = value; } }
        private string _log_content;
        #endregion

        #region LOG_CONTENT_MD5 属性注释
        /// <summary>
        /// 日志内容MD5
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string LOG_CONTENT_MD5 { get { return _log_content_md5; } set { _log_content_md5 = value; } }
        /// <summary>
        /// The class does not compute this hash. Whoever sets LOG_CONTENT must also set
        /// LOG_CONTENT_MD5, or the two will disagree.
        /// </summary>
        private string _log_content_md5;
        #endregion

        #region STATUS 属性注释
        /// <summary>
        /// 0：未处理，1：已处理
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string STATUS { get { return _status; } set { _status = value; } }
        /// <summary>
        /// STATUS is compared as the text "0" or "1". A fresh instance has null here, which matches
        /// neither value.
        /// </summary>
        private string _status;
        #endregion

        #region PROCESS_TIME 属性注释
        /// <summary>
        /// 处理时间
        /// </summary>
        [OracleDbType("DATE")]
        public string PROCESS_TIME { get { return _process_time; } set { _process_time = value; } }
        /// <summary>
        /// PROCESS_TIME, DJSJ and SENDTIME are DATE columns carried as strings. Their format is
        /// fixed by whoever fills them, not by this class.
        /// </summary>
        private string _process_time;
        #endregion

        #region REMARK 属性注释

        [OracleDbType("VARCHAR2")]
        public string REMARK { get { return _remark; } set { _remark = value; } }
        private string _remark;
        #endregion

        #region SENDTYPE 属性注释

        [OracleDbType("NUMBER")]
        public string SENDTYPE { get { return _sendtype; } set { _sendtype = value; } }
        private string _sendtype;
        #endregion

        #region SENDUSERS 属性注释

        [OracleDbType("VARCHAR2")]
        public string SENDUSERS { get { return _sendusers; } set { _sendusers = value; } }
        private string _sendusers;
        #endregion

        #region SENDTIME 属性注释

        [OracleDbType("DATE")]
        public string SENDTIME { get { return _sendtime; } set { _sendtime = value; } }
        private string _sendtime;
        #endregion

        #region CHANNELID 属性注释

        [OracleDbType("NUMBER")]
        public string CHANNELID { get { return _channelid;} set { _channelid = value; } }
        /// <summary>
        /// CHANNELID is a NUMBER column, while TEMPLATEID below is VARCHAR2, though both are plain
        /// strings in code.
        /// </summary>
        private string _channelid;
        #endregion
        #region TEMPLATEID 属性注释

        [OracleDbType("VARCHAR2")]
        public string TEMPLATEID { get { return _templateid; } set { _templateid = value; } }
        private string _templateid;
        #endregion
      
        /// <summary>
        /// 初始化一个新的实体 BFV10_WARNING_LOGInfo
        /// </summary>
        public BFV10_WARNING_LOGInfo()
        { }

        /// <summary>
        /// 初始化一个新的实体 BFV10_WARNING_LOGInfo
        /// </summary>
        public BFV10_WARNING_LOGInfo(string pk_LOGID)
        {
            // Sets only the key. All content, status and sending fields stay null.
            this.LOGID = pk_LOGID;
        }
    }
}
