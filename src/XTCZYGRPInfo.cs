/*
 * Maps an XTCZYGRP row that links PERSON_ID to GROUPID as a composite key, with KSRQ and JSRQ as
 * TIMESTAMP(6) columns. The two-argument constructor sets only the key, so both timestamps start
 * null.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "XTCZYGRP")]
	public class XTCZYGRPInfo
	{
		public XTCZYGRPInfo()
		{

		}


		public XTCZYGRPInfo(string pk_PERSON_ID, string pk_GROUPID)
		{
			PERSON_ID = pk_PERSON_ID;
			GROUPID = pk_GROUPID;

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
  
		private string _groupid;

        /// <summary>
        /// 属性:用户组ID
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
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
		/// TIMESTAMP(6) is held as a string, so fractional seconds are kept only if the supplied
		/// text contains them; no ordering between KSRQ and JSRQ is checked here.
		/// </summary>
		private string _ksrq;

        /// <summary>
        /// 属性:开始时间
        /// </summary>     
        [OracleDbTypeAttribute("TIMESTAMP(6)")]
		public string KSRQ
		{
			get
			{
				return _ksrq;
			}
			set
			{
				_ksrq = value;
			}
		}
  
		private string _jsrq;

        /// <summary>
        /// 属性:结束时间
        /// </summary>     
        [OracleDbTypeAttribute("TIMESTAMP(6)")]
		public string JSRQ
		{
			get
			{
				return _jsrq;
			}
			set
			{
				_jsrq = value;
			}
		}
  
    }
}
