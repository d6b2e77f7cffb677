/*
 * Represents a CLZT row whose four-part key is MSGID, JLBH, PERSON_ID and CZYGRPID, with FDBH,
 * DEPTID, JYFLID and DISPLAY_JLBH as extra columns that the key constructor leaves null. All
 * values are strings, whether the attribute says NUMBER or VARCHAR2.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "CLZT")]
	public class CLZTInfo
	{
		public CLZTInfo()
		{

		}


		/// <summary>
		/// Assigns CZYGRPID before PERSON_ID, the reverse of the parameter order; each setter only
		/// stores its value, so the order has no effect, but callers must still pass the person
		/// argument before the group argument.
		/// </summary>
		public CLZTInfo(string pk_MSGID, string pk_JLBH, string pk_PERSON_ID, string pk_CZYGRPID)
		{
			MSGID = pk_MSGID;
			JLBH = pk_JLBH;
			CZYGRPID = pk_CZYGRPID;
			PERSON_ID = pk_PERSON_ID;

		}

  
		private string _msgid;

        /// <summary>
        /// 属性:消息ID
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
		public string MSGID
		{
			get
			{
				return _msgid;
			}
			set
			{
				_msgid = value;
			}
		}
  
		private string _jlbh;

        /// <summary>
        /// 属性:编号ID
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
		public string JLBH
		{
			get
			{
				return _jlbh;
			}
			set
			{
				_jlbh = value;
			}
		}
  
		private string _czygrpid;

        /// <summary>
        /// 属性:用户组ID
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
		public string CZYGRPID
		{
			get
			{
				return _czygrpid;
			}
			set
			{
				_czygrpid = value;
			}
		}
  
		private string _person_id;

        /// <summary>
        /// 属性:系统操作员ID
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
		public string PERSON_ID
		{
			get
			{
				return _person_id;
			}
			set
			{
				_person_id = value;
			}
		}
  
		/// <summary>
		/// Not part of the key here, unlike in FDDEFInfo and CZYGROUP_FDQXInfo, where a column of
		/// the same name is a key.
		/// </summary>
		private string _fdbh;

        [OracleDbTypeAttribute("NUMBER")]
		public string FDBH
		{
			get
			{
				return _fdbh;
			}
			set
			{
				_fdbh = value;
			}
		}
  
		private string _deptid;

        [OracleDbTypeAttribute("NUMBER")]
		public string DEPTID
		{
			get
			{
				return _deptid;
			}
			set
			{
				_deptid = value;
			}
		}
  
		private string _jyflid;

        [OracleDbTypeAttribute("NUMBER")]
		public string JYFLID
		{
			get
			{
				return _jyflid;
			}
			set
			{
				_jyflid = value;
			}
		}
  
		/// <summary>
		/// The only VARCHAR2 column in this class; it is a separate value that no code here derives
		/// from JLBH.
		/// </summary>
		private string _display_jlbh;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string DISPLAY_JLBH
		{
			get
			{
				return _display_jlbh;
			}
			set
			{
				_display_jlbh = value;
			}
		}
  
    }
}
