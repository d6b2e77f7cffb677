/*
 * Maps a BM_LM row pairing DEPTID with LMID, both NUMBER key columns carried as strings; the class
 * declares no other columns, so the two-argument constructor fills the whole row.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "BM_LM")]
	public class BM_LMInfo
	{
		public BM_LMInfo()
		{

		}


		public BM_LMInfo(string pk_DEPTID, string pk_LMID)
		{
			DEPTID = pk_DEPTID;
			LMID = pk_LMID;

		}

  
		private string _deptid;

        /// <summary>
        /// 属性:部门ID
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
  
		private string _lmid;

        /// <summary>
        /// 属性:栏目ID
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
		public string LMID
		{
			get
			{
				return _lmid;
			}
			set
			{
				_lmid = value;
			}
		}
  
    }
}
