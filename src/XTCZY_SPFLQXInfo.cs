/*
 * Maps an XTCZY_SPFLQX row that pairs PERSON_ID with SPFLID, both NUMBER key columns held as
 * strings; the class declares no other columns, so the two-argument constructor fills the whole
 * row.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "XTCZY_SPFLQX")]
	public class XTCZY_SPFLQXInfo
	{
		public XTCZY_SPFLQXInfo()
		{

		}


		public XTCZY_SPFLQXInfo(string pk_PERSON_ID, string pk_SPFLID)
		{
			PERSON_ID = pk_PERSON_ID;
			SPFLID = pk_SPFLID;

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
  
		private string _spflid;

        [OracleDbTypeAttribute("NUMBER"), PrimaryKey]
		public string SPFLID
		{
			get
			{
				return _spflid;
			}
			set
			{
				_spflid = value;
			}
		}
  
    }
}
