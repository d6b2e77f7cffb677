/*
 * Maps a CZYGROUP_BMQX row, a pair of ID and DEPTID that together form the key; the two-argument
 * constructor sets both, so an instance built with it is a complete row.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "CZYGROUP_BMQX")]
	public class CZYGROUP_BMQXInfo
	{
		public CZYGROUP_BMQXInfo()
		{

		}


		public CZYGROUP_BMQXInfo(string pk_ID, string pk_DEPTID)
		{
			ID = pk_ID;
			DEPTID = pk_DEPTID;

		}

  
		private string _id;

        /// <summary>
        /// 属性:假如某一用户不是超级管理员，则只能新增自己部门及下属部门的操作员。
        ///并且不能为该操作员分配新增跨部门的菜单权限（它本来可以直接在该库表自动添加该部门权限的，后来末这么做）
        ///
        ///操作员可增加某一权限，但这增加的权限不是超级管理员分配的，但该操作员应当例外可以使用其所拥有权限的所有菜单功能！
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
  
		/// <summary>
		/// Shares its name and NUMBER type with DEPTID in BM_LMInfo and FDDEFInfo; here each pair
		/// of ID and DEPTID is one key.
		/// </summary>
		private string _deptid;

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
  
    }
}
