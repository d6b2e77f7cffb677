/*
 * Holds one CZYGROUP row keyed by ID alone, with the one-argument constructor setting that key and
 * leaving NAME, OPER_STATION, ISSHOW, CZYBJ and TM null. Flag-like NUMBER columns such as ISSHOW
 * and CZYBJ are kept as strings, so a value like "1" is stored as text and nothing here limits it
 * to a set of allowed values.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "CZYGROUP")]
	public class CZYGROUPInfo
	{
		public CZYGROUPInfo()
		{

		}


		public CZYGROUPInfo(string pk_ID)
		{
			ID = pk_ID;

		}

  
		private string _id;

        /// <summary>
        /// 属性:用户组ID
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
		public string ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}
  
		private string _name;

        /// <summary>
        /// 属性:用户组名称
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string NAME
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
  
		/// <summary>
		/// Stored as a single VARCHAR2 string; this class neither splits it nor checks it.
		/// </summary>
		private string _oper_station;

        /// <summary>
        /// 属性:管理操作站点ID列
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string OPER_STATION
		{
			get
			{
				return _oper_station;
			}
			set
			{
				_oper_station = value;
			}
		}
  
		private string _isshow;

        /// <summary>
        /// 属性:是否可见
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string ISSHOW
		{
			get
			{
				return _isshow;
			}
			set
			{
				_isshow = value;
			}
		}
  
		private string _czybj;

        /// <summary>
        /// 属性:操作站点或操作人员标志  1:操作站点  
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string CZYBJ
		{
			get
			{
				return _czybj;
			}
			set
			{
				_czybj = value;
			}
		}
  
		/// <summary>
		/// TM carries the same NUMBER attribute in FDDEFInfo and XTCZYModelInfo; this class gives
		/// it no behaviour beyond storage.
		/// </summary>
		private string _tm;

        [OracleDbTypeAttribute("NUMBER")]
		public string TM
		{
			get
			{
				return _tm;
			}
			set
			{
				_tm = value;
			}
		}
  
    }
}
