/*
 * Maps one row of the RYXX table: a staff member with identity, department, status, work type,
 * contact details, and the IDs, names and dates of whoever registered or last changed the record.
 * PERSON_ID is the key. Every column is a string property over a private field regardless of its
 * NUMBER, DATE or VARCHAR2 type. No parsing, validation or cross-field consistency is applied, so
 * pairs such as an editor's ID and name must be kept in step by the code that fills them.
 */
using System; 
using DataProvider;


namespace lorlatro.AutoManager
{
    /// <summary>
    /// 实体类RYXXInfo 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    [ModelDescription(TableName = "RYXX")]
    public class RYXXInfo
    {
        #region PERSON_ID 属性注释
        /// <summary>
        /// 员工ID
        /// </summary>
        [OracleDbType("NUMBER")]
        [PrimaryKey]
        public string PERSON_ID { get { return _person_id; } set { _person_id = value; } }
        /// <summary>
        /// PERSON_ID is the key. RYXX_TYPEInfo uses the same PERSON_ID as part of its two-column
        /// key.
        /// </summary>
        private string _person_id;
        #endregion

        #region RYDM 属性注释
        /// <summary>
        /// 人员代码
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string RYDM { get { return _rydm; } set { _rydm = value; } }
        private string _rydm;
        #endregion

        #region PERSON_NAME 属性注释
        /// <summary>
        /// 姓名
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string PERSON_NAME { get { return _person_name; } set { _person_name = value; } }
        private string _person_name;
        #endregion

        #region LZRQ 属性注释
        /// <summary>
        /// 离职日期
        /// </summary>
        [OracleDbType("DATE")]
        public string LZRQ { get { return _lzrq; } set { _lzrq = value; } }
        /// <summary>
        /// LZRQ is a DATE column held as text. Null means no date has been set on this object,
        /// whatever the stored row says.
        /// </summary>
        private string _lzrq;
        #endregion

        #region GXRQ 属性注释
        /// <summary>
        /// 最后更新日期
        /// </summary>
        [OracleDbType("DATE")]
        public string GXRQ { get { return _gxrq; } set { _gxrq = value; } }
        /// <summary>
        /// GXRQ is a DATE column carried as a string in whatever format the filler uses. It is not
        /// updated automatically when other properties change.
        /// </summary>
        private string _gxrq;
        #endregion

        #region PYM 属性注释
        /// <summary>
        /// 拼音码
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string PYM { get { return _pym; } set { _pym = value; } }
        private string _pym;
        #endregion

        #region WORK_TYPE 属性注释
        /// <summary>
        /// 工种
        /// </summary>
        [OracleDbType("NUMBER")]
        public string WORK_TYPE { get { return _work_type; } set { _work_type = value; } }
        /// <summary>
        /// WORK_TYPE holds a single value here. RYXX_TYPEInfo, keyed by PERSON_ID and WORK_TYPE
        /// together, can hold several work types for one person, and nothing here keeps the two in
        /// sync.
        /// </summary>
        private string _work_type;
        #endregion

        #region BRES_BJ 属性注释
        /// <summary>
        /// 蓝牙卡发送标记（0不发卡，1发卡）
        /// </summary>
        [OracleDbType("NUMBER")]
        public string BRES_BJ { get { return _bres_bj; } set { _bres_bj = value; } }
        /// <summary>
        /// BRES_BJ is compared as the text "0" or "1". Null on a fresh instance is neither.
        /// </summary>
        private string _bres_bj;
        #endregion

        #region TM 属性注释
        /// <summary>
        /// 推迟
        /// </summary>
        [OracleDbType("NUMBER")]
        public string TM { get { return _tm; } set { _tm = value; } }
        private string _tm;
        #endregion

        #region STATUS 属性注释
        /// <summary>
        /// 在职状态
        /// </summary>
        [OracleDbType("NUMBER")]
        public string STATUS { get { return _status; } set { _status = value; } }
        /// <summary>
        /// STATUS is a numeric code held as a string. No allowed values are enforced here.
        /// </summary>
        private string _status;
        #endregion

        #region DEPTID 属性注释
        /// <summary>
        /// 部分代码
        /// </summary>
        [OracleDbType("NUMBER")]
        public string DEPTID { get { return _deptid; } set { _deptid = value; } }
        /// <summary>
        /// DEPTID is a NUMBER column, while DEPT_OLD below is VARCHAR2. One is an ID and the other
        /// a code, so they are not directly comparable.
        /// </summary>
        private string _deptid;
        #endregion

        #region DEPT_OLD 属性注释
        /// <summary>
        /// 最后部门编码
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string DEPT_OLD { get { return _dept_old; } set { _dept_old = value; } }
        private string _dept_old;
        #endregion

        #region DJR 属性注释
        /// <summary>
        /// 登记人ID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string DJR { get { return _djr; } set { _djr = value; } }
        private string _djr;
        #endregion

        #region DJRMC 属性注释
        /// <summary>
        /// 登记人名称
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string DJRMC { get { return _djrmc; } set { _djrmc = value; } }
        /// <summary>
        /// DJR and DJRMC are stored separately. Changing one does not update the other, and the
        /// same holds for XGR and XGRMC.
        /// </summary>
        private string _djrmc;
        #endregion

        #region DJSJ 属性注释
        /// <summary>
        /// 登记时间（入职日期）
        /// </summary>
        [OracleDbType("DATE")]
        public string DJSJ { get { return _djsj; } set { _djsj = value; } }
        /// <summary>
        /// DJSJ is a DATE column kept as text.
        /// </summary>
        private string _djsj;
        #endregion

        #region XGR 属性注释
        /// <summary>
        /// 修改人ID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string XGR { get { return _xgr; } set { _xgr = value; } }
        private string _xgr;
        #endregion

        #region XGRMC 属性注释
        /// <summary>
        /// 修改人名称
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string XGRMC { get { return _xgrmc; } set { _xgrmc = value; } }
        private string _xgrmc;
        #endregion

        #region XGRQ 属性注释
        /// <summary>
        /// 修改日期
        /// </summary>
        [OracleDbType("DATE")]
        public string XGRQ { get { return _xgrq; } set { _xgrq = value; } }
        /// <summary>
        /// XGRQ is a DATE column held as a string. Nothing here sets it when the record is
        /// modified.
        /// </summary>
        private string _xgrq;
        #endregion

        #region SJHM 属性注释
        /// <summary>
        /// 手机号码
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string SJHM { get { return _sjhm; } set { _sjhm = value; } }
        private string _sjhm;
        #endregion

        #region EMAIL 属性注释
        /// <summary>
        /// 电子邮箱
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string EMAIL { get { return _email; } set { _email = value; } }
        private string _email;
        #endregion

        #region SFZHM 属性注释
        /// <summary>
        /// 身份证号码
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string SFZHM { get { return _sfzhm; } set { _sfzhm = value; } }
        /// <summary>
        /// SJHM, EMAIL and SFZHM are free text with no format check in this class.
        /// </summary>
        private string _sfzhm;
        #endregion

        #region BZ 属性注释
        /// <summary>
        /// 备注
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string BZ { get { return _bz; } set { _bz = value; } }
        private string _bz;
        #endregion

        #region SHOPID 属性注释
        /// <summary>
        /// 分店ID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string SHOPID { get { return _shopid; } set { _shopid = value; } }
        /// <summary>
        /// SHOPID is a NUMBER column held as text.
        /// </summary>
        private string _shopid;
        #endregion
      
        /// <summary>
        /// 初始化一个新的实体 RYXXInfo
        /// </summary>
        public RYXXInfo()
        { }

        /// <summary>
        /// 初始化一个新的实体 RYXXInfo
        /// </summary>
        public RYXXInfo(string pk_PERSONID)
        {
            // Sets only the key. Every other property stays null.
            this.PERSON_ID = pk_PERSONID;
        }
    }
}
