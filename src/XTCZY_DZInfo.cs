/*
 * Maps an XTCZY_DZ row keyed by PERSON_ID together with CHANNEL_CODE, so one PERSON_ID can appear
 * once for each channel code. The two-argument constructor sets that pair, and RYDM, CREATE_TIME,
 * PASSWORD, REMARK and MSGCODE stay null until assigned.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "XTCZY_DZ")]
	public class XTCZY_DZInfo
	{
		public XTCZY_DZInfo()
		{

		}


		public XTCZY_DZInfo(string pk_PERSON_ID, string pk_CHANNEL_CODE)
		{
			PERSON_ID = pk_PERSON_ID;
			CHANNEL_CODE = pk_CHANNEL_CODE;

		}

  
		private string _person_id;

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
  
		private string _channel_code;

        [OracleDbTypeAttribute("VARCHAR2"), PrimaryKey]
		public string CHANNEL_CODE
		{
			get
			{
				return _channel_code;
			}
			set
			{
				_channel_code = value;
			}
		}
  
		private string _rydm;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string RYDM
		{
			get
			{
				return _rydm;
			}
			set
			{
				_rydm = value;
			}
		}
  
		/// <summary>
		/// A DATE column kept as a string; nothing here fills it with the current time, so it stays
		/// null unless a caller sets it.
		/// </summary>
		private string _create_time;

        [OracleDbTypeAttribute("DATE")]
		public string CREATE_TIME
		{
			get
			{
				return _create_time;
			}
			set
			{
				_create_time = value;
			}
		}
  
		/// <summary>
		/// Kept exactly as assigned, like every other column in this class.
		/// </summary>
		private string _password;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string PASSWORD
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}
  
		private string _remark;

        /// <summary>
        /// 属性:备注
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string REMARK
		{
			get
			{
				return _remark;
			}
			set
			{
				_remark = value;
			}
		}
  
		private string _msgcode;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string MSGCODE
		{
			get
			{
				return _msgcode;
			}
			set
			{
				_msgcode = value;
			}
		}
  
    }
}
