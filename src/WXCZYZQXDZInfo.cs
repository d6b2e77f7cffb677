/*
 * Maps a WXCZYZQXDZ row keyed by DEPTID together with WXZW. The two-argument constructor sets that
 * pair and leaves GROUPID and RYLX null. All four columns are strings, and the NUMBER ones are
 * never parsed here.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "WXCZYZQXDZ")]
	public class WXCZYZQXDZInfo
	{
		public WXCZYZQXDZInfo()
		{

		}


		public WXCZYZQXDZInfo(string pk_DEPTID, string pk_WXZW)
		{
			DEPTID = pk_DEPTID;
			WXZW = pk_WXZW;

		}

  
		private string _deptid;

        /// <summary>
        /// 属性:一个加盟店一个用户组id
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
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
  
		private string _wxzw;

        /// <summary>
        /// 属性:维修执位
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2"), PrimaryKey]
		public string WXZW
		{
			get
			{
				return _wxzw;
			}
			set
			{
				_wxzw = value;
			}
		}
  
		/// <summary>
		/// A non-key NUMBER column here, whereas XTCZYGRPInfo uses a column of the same name as
		/// part of its key.
		/// </summary>
		private string _groupid;

        /// <summary>
        /// 属性:帐套号
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string GROUPID
		{
			get
			{
				return _groupid;
			}
			set
			{
				_groupid = value;
			}
		}
  
		/// <summary>
		/// A NUMBER type code held as text; the class does not limit it to the kinds its comment
		/// names.
		/// </summary>
		private string _rylx;

        /// <summary>
        /// 属性:员工类型。用以区分员工是商回（师傅或第二职位）还是3C站入职员工
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string RYLX
		{
			get
			{
				return _rylx;
			}
			set
			{
				_rylx = value;
			}
		}
  
    }
}
