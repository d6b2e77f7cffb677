/*
 * Represents one BF_BLACKLIST row with a three-part key of LX, NR and DJSJ, each set by the
 * three-argument constructor, which leaves IPADDR, JSSJ and REASON null. Every value, including
 * the two DATE columns, is kept as the exact string given, so formatting is left to whatever fills
 * or reads the object.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "BF_BLACKLIST")]
	public class BF_BLACKLISTInfo
	{
		public BF_BLACKLISTInfo()
		{

		}


		/// <summary>
		/// A row is identified only when LX, NR and DJSJ are all given, so two entries with the
		/// same LX and NR differ by their DJSJ text.
		/// </summary>
		public BF_BLACKLISTInfo(string pk_LX, string pk_NR, string pk_DJSJ)
		{
			LX = pk_LX;
			NR = pk_NR;
			DJSJ = pk_DJSJ;

		}

  
		private string _lx;

        /// <summary>
        /// 属性:类型，黑名单黑IP
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
		public string LX
		{
			get
			{
				return _lx;
			}
			set
			{
				_lx = value;
			}
		}
  
		private string _nr;

        /// <summary>
        /// 属性:内容
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2"), PrimaryKey]
		public string NR
		{
			get
			{
				return _nr;
			}
			set
			{
				_nr = value;
			}
		}
  
		private string _ipaddr;

        /// <summary>
        /// 属性:触犯行为的IP地址
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string IPADDR
		{
			get
			{
				return _ipaddr;
			}
			set
			{
				_ipaddr = value;
			}
		}
  
		/// <summary>
		/// Held as a string although it is a DATE key column; this class does not parse or
		/// normalise it.
		/// </summary>
		private string _djsj;

        /// <summary>
        /// 属性:登记时间
        /// </summary>     
        [OracleDbTypeAttribute("DATE"), PrimaryKey]
		public string DJSJ
		{
			get
			{
				return _djsj;
			}
			set
			{
				_djsj = value;
			}
		}
  
		/// <summary>
		/// Also a DATE held as text, but not a key, so it stays null after key-only construction.
		/// </summary>
		private string _jssj;

        /// <summary>
        /// 属性:解锁时间
        /// </summary>     
        [OracleDbTypeAttribute("DATE")]
		public string JSSJ
		{
			get
			{
				return _jssj;
			}
			set
			{
				_jssj = value;
			}
		}
  
		private string _reason;

        /// <summary>
        /// 属性:锁定原因
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string REASON
		{
			get
			{
				return _reason;
			}
			set
			{
				_reason = value;
			}
		}
  
    }
}
