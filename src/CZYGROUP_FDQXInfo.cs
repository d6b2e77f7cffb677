/*
 * Maps a CZYGROUP_FDQX row keyed by ID and FDBH together, both NUMBER columns carried as strings;
 * the class declares no other columns, so the two-argument constructor fills the whole row.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "CZYGROUP_FDQX")]
	public class CZYGROUP_FDQXInfo
	{
		public CZYGROUP_FDQXInfo()
		{

		}


		public CZYGROUP_FDQXInfo(string pk_ID, string pk_FDBH)
		{
			ID = pk_ID;
			FDBH = pk_FDBH;

		}

  
		private string _id;

        /// <summary>
        /// 属性:加盟店权限表，加盟店及操作员的共享权限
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
  
		private string _fdbh;

        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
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
  
    }
}
