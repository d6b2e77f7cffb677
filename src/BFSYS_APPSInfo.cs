/*
 * Holds one BFSYS_APPS row as a plain serializable object, with every column a string property
 * whose Oracle type and key role are declared only by attributes. The two-argument constructor
 * fills the composite key, SYSID plus APPNAME, and leaves the other columns null until set. The
 * parameterless constructor leaves every column null. Nothing here validates or converts values.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "BFSYS_APPS")]
	public class BFSYS_APPSInfo
	{
		public BFSYS_APPSInfo()
		{

		}


		/// <summary>
		/// Assigns through the property setters, which store the values unchanged; APPURL, APPKEY,
		/// APPSECRET, BZ and ADDITIONAL remain null.
		/// </summary>
		public BFSYS_APPSInfo(string pk_SYSID, string pk_APPNAME)
		{
			SYSID = pk_SYSID;
			APPNAME = pk_APPNAME;

		}

  
		private string _sysid;

        /// <summary>
        /// Marked NUMBER yet typed string, so non-numeric text is accepted here without error.
        /// </summary>
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
		public string SYSID
		{
			get
			{
				return _sysid;
			}
			set
			{
				_sysid = value;
			}
		}
  
		private string _appname;

        [OracleDbTypeAttribute("VARCHAR2"), PrimaryKey]
		public string APPNAME
		{
			get
			{
				return _appname;
			}
			set
			{
				_appname = value;
			}
		}
  
		private string _appurl;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string APPURL
		{
			get
			{
				return _appurl;
			}
			set
			{
				_appurl = value;
			}
		}
  
		private string _appkey;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string APPKEY
		{
			get
			{
				return _appkey;
			}
			set
			{
				_appkey = value;
			}
		}
  
		private string _appsecret;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string APPSECRET
		{
			get
			{
				return _appsecret;
			}
			set
			{
				_appsecret = value;
			}
		}
  
		private string _bz;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string BZ
		{
			get
			{
				return _bz;
			}
			set
			{
				_bz = value;
			}
		}
  
		private string _additional;

        /// <summary>
        /// 属性:额外的数据，通常是用来传递其它关键参数
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string ADDITIONAL
		{
			get
			{
				return _additional;
			}
			set
			{
				_additional = value;
			}
		}
  
    }
}
