/*
 * Maps one row of the RYXX_TYPE table, which links a person to a work type. Both PERSON_ID and
 * WORK_TYPE carry PrimaryKey, so a row is identified by the pair, and one person may appear once
 * per work type. Both values are strings even though the columns are NUMBER.
 */
using System; 
using DataProvider;


namespace lorlatro.AutoManager
{
    /// <summary>
    /// 实体类RYXX_TYPEInfo 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    [ModelDescription(TableName = "RYXX_TYPE")]
    public class RYXX_TYPEInfo
    {
        #region PERSON_ID 属性注释
        /// <summary>
        /// 员工ID
        /// </summary>
        [OracleDbType("NUMBER")]
        [PrimaryKey]
        public string PERSON_ID { get { return _person_id; } set { _person_id = value; } }
        private string _person_id;
        #endregion

        #region WORK_TYPE 属性注释
        /// <summary>
        /// 工种
        /// </summary>
        [OracleDbType("NUMBER")]
        [PrimaryKey]
        public string WORK_TYPE { get { return _work_type; } set { _work_type = value; } }
        private string _work_type;
        #endregion
      
        /// <summary>
        /// 初始化一个新的实体 RYXX_TYPEInfo
        /// </summary>
        public RYXX_TYPEInfo()
        { }

        /// <summary>
        /// 初始化一个新的实体 RYXX_TYPEInfo
        /// </summary>
        public RYXX_TYPEInfo(string pk_PERSON_ID,string pk_WORK_TYPE)
        {
            // Both key parts are written to the backing fields directly. A row needs both of them
            // to be identified.
            _person_id = pk_PERSON_ID;
            _work_type = pk_WORK_TYPE;
        }
    }
}
