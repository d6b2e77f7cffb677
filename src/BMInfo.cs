/*
 * Maps one row of the BM table: a department with its ID, code, name, level, status, parent node
 * and IDs held in other systems. DEPTID is the key. Each property is a string over a private
 * field, and the attributes carry the table name and the Oracle column types (mostly NUMBER). No
 * values are converted or checked, so numeric columns such as BMJB or STATUS arrive as text and
 * start as null.
 */
using System; 
using DataProvider;



namespace lorlatro.AutoManager 
{
    /// <summary>
    /// 实体类BMInfo 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    [ModelDescription(TableName = "BM")]
    public class BMInfo
    {
        #region DEPTID 属性注释
        /// <summary>
        /// 部门ID
        /// </summary>
        [OracleDbType("NUMBER")]
        [PrimaryKey]
        public string DEPTID
        {
            get { return _deptid; }
            set { _deptid = value; }
        }
        /// <summary>
        /// DEPTID is the key, held as text although the column is NUMBER.
        /// </summary>
        private string _deptid;
        #endregion

        #region BMDM 属性注释
        /// <summary>
        /// 部门CODE
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string BMDM
        {
            get { return _bmdm; }
            set { _bmdm = value; }
        }
        private string _bmdm;
        #endregion

        #region DEPT_NAME 属性注释
        /// <summary>
        /// 部门名称
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string DEPT_NAME
        {
            get { return _dept_name; }
            set { _dept_name = value; }
        }
        private string _dept_name;
        #endregion

        #region BMJB 属性注释
        /// <summary>
        /// 部门级别
        /// </summary>
        [OracleDbType("NUMBER")]
        public string BMJB
        {
            get { return _bmjb; }
            set { _bmjb = value; }
        }
        private string _bmjb;
        #endregion

        #region STATUS 属性注释
        /// <summary>
        /// 状态
        /// </summary>
        [OracleDbType("NUMBER")]
        public string STATUS
        {
            get { return _status; }
            set { _status = value; }
        }
        private string _status;
        #endregion

        #region FDBH 属性注释
        /// <summary>
        /// 父节点
        /// </summary>
        [OracleDbType("NUMBER")]
        public string FDBH
        {
            get { return _fdbh; }
            set { _fdbh = value; }
        }
        /// <summary>
        /// FDBH is the parent node, stored as the text of a NUMBER column. This class does not
        /// check that the parent exists.
        /// </summary>
        private string _fdbh;
        #endregion

        #region BMID_SJ 属性注释
        /// <summary>
        /// 部门ID(第三方)
        /// </summary>
        [OracleDbType("NUMBER")]
        public string BMID_SJ
        {
            get { return _bmid_sj; }
            set { _bmid_sj = value; }
        }
        /// <summary>
        /// BMID_SJ and BMID_WECHAT are two separate external ID columns. Setting one leaves the
        /// other untouched.
        /// </summary>
        private string _bmid_sj;
        #endregion

        #region MJBZ 属性注释
        /// <summary>
        /// 明锏部门标志
        /// </summary>
        [OracleDbType("NUMBER")]
        public string MJBZ
        {
            get { return _mjbz; }
            set { _mjbz = value; }
        }
        private string _mjbz;
        #endregion

        #region BMID_WECHAT 属性注释
        /// <summary>
        /// 企业微信部门ID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string BMID_WECHAT
        {
            get { return _bmid_wechat; }
            set { _bmid_wechat = value; }
        }
        private string _bmid_wechat;
        #endregion
        #region GLFS 属性注释
        /// <summary>
        /// 管理方式2、企微
        /// </summary>
        [OracleDbType("NUMBER")]
        public string GLFS
        {
            get { return _glfs; }
            set { _glfs = value; }
        }
        /// <summary>
        /// GLFS is a NUMBER column kept as text, so code values are compared as strings such as
        /// "2".
        /// </summary>
        private string _glfs;
        #endregion

        #region DEPT_TYPE 属性注释
        /// <summary>
        /// 部门类别
        /// </summary>
        [OracleDbType("NUMBER")]
        public string DEPT_TYPE
        {
            get { return _dept_type; }
            set { _dept_type = value; }
        }
        /// <summary>
        /// DEPT_TYPE, like BMJB and STATUS, is a numeric code held as a string. No set of allowed
        /// values is enforced here.
        /// </summary>
        private string _dept_type;
        #endregion

        /// <summary>
        /// 初始化一个新的实体 BMInfo
        /// </summary>
        public BMInfo()
        { }

        /// <summary>
        /// 初始化一个新的实体 BMInfo
        /// </summary>
        public BMInfo(string pk_DEPTID)
        {
            // Sets only DEPTID. Name, code, parent and status remain null.
            this.DEPTID = pk_DEPTID;
        }
    }
}
