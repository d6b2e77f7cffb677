/*
 * Maps one row of the WECHAT_BM table: a department as held in another system, with local ID, code
 * and level alongside that system's name, ID, English name and parent ID. DEPTID is the key. It
 * shares several columns with BMInfo (DEPTID, BMDM, BMJB, FDBH, MJBZ), but the two classes are
 * independent, and nothing here copies values between them. As elsewhere, every property is a
 * string over a private field, with no conversion or checking.
 */
using System; 
using DataProvider;


namespace lorlatro.AutoManager
{
    /// <summary>
    /// 实体类WECHAT_BMInfo 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    [ModelDescription(TableName = "WECHAT_BM")]
    public class WECHAT_BMInfo
    {
        #region DEPTID 属性注释
        /// <summary>
        /// 部门ID
        /// </summary>
        [OracleDbType("NUMBER")]
        [PrimaryKey]
        public string DEPTID { get { return _deptid; } set { _deptid = value; } }
        private string _deptid;
        #endregion

        #region BMDM 属性注释
        /// <summary>
        /// 部门CODE
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string BMDM { get { return _bmdm; } set { _bmdm = value; } }
        private string _bmdm;
        #endregion

        #region WECHATNAME 属性注释
        /// <summary>
        /// 部门名称
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string WECHATNAME { get { return _wechatname; } set { _wechatname = value; } }
        /// <summary>
        /// WECHATNAME holds the department name, in the same role DEPT_NAME has in BMInfo.
        /// </summary>
        private string _wechatname;
        #endregion

        #region BMJB 属性注释
        /// <summary>
        /// 部门级别
        /// </summary>
        [OracleDbType("NUMBER")]
        public string BMJB { get { return _bmjb; } set { _bmjb = value; } }
        private string _bmjb;
        #endregion

        #region FDBH 属性注释
        /// <summary>
        /// 父节点
        /// </summary>
        [OracleDbType("NUMBER")]
        public string FDBH { get { return _fdbh; } set { _fdbh = value; } }
        /// <summary>
        /// FDBH and WECHAT_PARENTID are two separate parent references. Setting one does not change
        /// the other.
        /// </summary>
        private string _fdbh;
        #endregion

        #region WECHATID 属性注释
        /// <summary>
        /// 部门ID(第三方)
        /// </summary>
        [OracleDbType("NUMBER")]
        public string WECHATID { get { return _wechatid; } set { _wechatid = value; } }
        /// <summary>
        /// WECHATID is a NUMBER column kept as text.
        /// </summary>
        private string _wechatid;
        #endregion

        #region MJBZ 属性注释
        /// <summary>
        /// 明锏部门标志
        /// </summary>
        [OracleDbType("NUMBER")]
        public string MJBZ { get { return _mjbz; } set { _mjbz = value; } }
        private string _mjbz;
        #endregion

        #region WECHAT_EN 属性注释
        /// <summary>
        /// 部门英文名称
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string WECHAT_EN { get { return _wechat_en; } set { _wechat_en = value; } }
        private string _wechat_en;
        #endregion

        #region WECHAT_PARENTID 属性注释
        /// <summary>
        /// 父级部门ID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string WECHAT_PARENTID { get { return _wechat_parentid; } set { _wechat_parentid = value; } }
        private string _wechat_parentid;
        #endregion
      
        /// <summary>
        /// 初始化一个新的实体 WECHAT_BMInfo
        /// </summary>
        public WECHAT_BMInfo()
        { }

        /// <summary>
        /// 初始化一个新的实体 WECHAT_BMInfo
        /// </summary>
        public WECHAT_BMInfo(string pk_DEPTID)
        {
            // Sets only DEPTID. Every other column remains null.
            this.DEPTID = pk_DEPTID;
        }
    }
}
