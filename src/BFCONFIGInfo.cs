/*
 * Maps one row of the BFCONFIG table onto an object: the ModelDescription attribute names the
 * table, each property carries an OracleDbType column type, and PrimaryKey marks JLBH as the key.
 * Every property is a plain string wrapper over a private field, whatever the column type. No
 * parsing, range checks or defaults happen here, so a new instance holds null everywhere until a
 * caller or the data layer fills it. The value columns (DEF_VAL, CUR_VAL, MAX_VAL, MIN_VAL) stay
 * as raw text, and reading them correctly depends on DATATYPE.
 */
using System; 
using DataProvider;


namespace lorlatro.AutoManager
{
    /// <summary>
    /// 实体类BFCONFIGInfo 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    [ModelDescription(TableName = "BFCONFIG")]
    public class BFCONFIGInfo
    {
        #region JLBH 属性注释
        /// <summary>
        /// 记录编号
        /// </summary>
        [OracleDbType("NUMBER")]
        [PrimaryKey]
        public string JLBH { get { return _jlbh; } set { _jlbh = value; } }
        /// <summary>
        /// JLBH is the only property marked PrimaryKey, so it alone identifies a row. It is held as
        /// a string even though the column is NUMBER.
        /// </summary>
        private string _jlbh;
        #endregion

        #region SYSID 属性注释
        /// <summary>
        /// 应用ID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string SYSID { get { return _sysid; } set { _sysid = value; } }
        private string _sysid;
        #endregion

        #region LIBID 属性注释
        /// <summary>
        /// 库ID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string LIBID { get { return _libid; } set { _libid = value; } }
        private string _libid;
        #endregion

        #region YXBDBJ 属性注释
        /// <summary>
        /// 允许本地变动标记（0不允许本地变化 [缺省] 1允许本地变化）
        /// </summary>
        [OracleDbType("NUMBER")]
        public string YXBDBJ { get { return _yxbdbj; } set { _yxbdbj = value; } }
        /// <summary>
        /// The flag is compared as text such as "0" or "1". An unset value is null, not "0", so a
        /// caller wanting the documented default has to treat null as "0" itself.
        /// </summary>
        private string _yxbdbj;
        #endregion

        #region DATATYPE 属性注释
        /// <summary>
        /// 数据类型（0未知 1字符 2数字 3日期 4布尔）
        /// </summary>
        [OracleDbType("NUMBER")]
        public string DATATYPE { get { return _datatype; } set { _datatype = value; } }
        /// <summary>
        /// DATATYPE is the only hint for how to read the four value strings below, since they are
        /// all stored as text. Nothing in this class converts them.
        /// </summary>
        private string _datatype;
        #endregion

        #region LX 属性注释
        /// <summary>
        /// 类型（0隐藏，1可见，2可编辑）
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string LX { get { return _lx; } set { _lx = value; } }
        private string _lx;
        #endregion

        #region DEF_VAL 属性注释
        /// <summary>
        /// 默认值
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string DEF_VAL { get { return _def_val; } set { _def_val = value; } }
        private string _def_val;
        #endregion

        #region CUR_VAL 属性注释
        /// <summary>
        /// 当前值
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string CUR_VAL { get { return _cur_val; } set { _cur_val = value; } }
        /// <summary>
        /// CUR_VAL, DEF_VAL, MAX_VAL and MIN_VAL live side by side with no link between them.
        /// Setting CUR_VAL does not check it against the bounds or fall back to DEF_VAL.
        /// </summary>
        private string _cur_val;
        #endregion

        #region MAX_VAL 属性注释
        /// <summary>
        /// 最大值
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string MAX_VAL { get { return _max_val; } set { _max_val = value; } }
        /// <summary>
        /// Bounds are text, so comparing them as strings gives the wrong order for numbers. For
        /// example, "10" sorts before "9". Parse them according to DATATYPE before any range check.
        /// </summary>
        private string _max_val;
        #endregion

        #region MIN_VAL 属性注释
        /// <summary>
        /// 最小值
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string MIN_VAL { get { return _min_val; } set { _min_val = value; } }
        private string _min_val;
        #endregion

        #region YY 属性注释
        /// <summary>
        /// 引用
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string YY { get { return _yy; } set { _yy = value; } }
        private string _yy;
        #endregion

        #region YCBJ 属性注释
        /// <summary>
        /// 已存在标记（0未知 1是 2否）
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string YCBJ { get { return _ycbj; } set { _ycbj = value; } }
        private string _ycbj;
        #endregion

        #region TM 属性注释
        /// <summary>
        /// 推迟
        /// </summary>
        [OracleDbType("NUMBER")]
        public string TM { get { return _tm; } set { _tm = value; } }
        /// <summary>
        /// TM is held as a string although the column is NUMBER, like every other numeric field
        /// here.
        /// </summary>
        private string _tm;
        #endregion
      
        /// <summary>
        /// 初始化一个新的实体 BFCONFIGInfo
        /// </summary>
        public BFCONFIGInfo()
        { }

        /// <summary>
        /// 初始化一个新的实体 BFCONFIGInfo
        /// </summary>
        public BFCONFIGInfo(string pk_JLBH)
        {
            // Only the key is set. Every other property stays null, so this instance identifies a
            // row but carries no values.
            this.JLBH = pk_JLBH;
        }
    }
}
