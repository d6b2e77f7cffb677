/*
 * Carries one FDDEF row, a wide record keyed by FDBH alone. Every column, whatever its Oracle
 * type, is a string property whose setter stores the value unchanged, so NUMBER and DATE columns
 * such as LNG, LAT, KYRQ and QDRQ reach callers as text. The one-argument constructor sets FDBH
 * only, so a key-only instance and a fully loaded one differ just in which properties are null.
 * Most property names are upper case, but the run from Srvid_hs to Scsj uses mixed case, and
 * because C# names are case-sensitive that exact spelling must be used.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "FDDEF")]
	public class FDDEFInfo
	{
		public FDDEFInfo()
		{

		}


		/// <summary>
		/// Sets only the key; with FDBH "12", every other property from FDDM through DEPTID_PSZX
		/// reads null.
		/// </summary>
		public FDDEFInfo(string pk_FDBH)
		{
			FDBH = pk_FDBH;

		}

  
		/// <summary>
		/// The single key column; CZYGROUP_FDQXInfo and CLZTInfo also carry a NUMBER column named
		/// FDBH.
		/// </summary>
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
  
		private string _fddm;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string FDDM
		{
			get
			{
				return _fddm;
			}
			set
			{
				_fddm = value;
			}
		}
  
		private string _fdmc;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string FDMC
		{
			get
			{
				return _fdmc;
			}
			set
			{
				_fdmc = value;
			}
		}
  
		/// <summary>
		/// A NUMBER column kept as text, so "1" and " 1" are different strings to this class; it
		/// trims and checks nothing.
		/// </summary>
		private string _status;

        [OracleDbTypeAttribute("NUMBER")]
		public string STATUS
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
			}
		}
  
		/// <summary>
		/// FDJB and FDJBBH are two separate NUMBER columns, and nothing here keeps them in step.
		/// </summary>
		private string _fdjb;

        [OracleDbTypeAttribute("NUMBER")]
		public string FDJB
		{
			get
			{
				return _fdjb;
			}
			set
			{
				_fdjb = value;
			}
		}
  
		private string _ytid;

        [OracleDbTypeAttribute("NUMBER")]
		public string YTID
		{
			get
			{
				return _ytid;
			}
			set
			{
				_ytid = value;
			}
		}
  
		/// <summary>
		/// A non-key DEPTID; DEPTID_PSZX further down is a separate NUMBER column with its own
		/// value.
		/// </summary>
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
  
		/// <summary>
		/// One NUMBER column carried as a single string; the class holds no separate parts for it.
		/// </summary>
		private string _fddqdm;

        /// <summary>
        /// 属性:地区(省 市)
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string FDDQDM
		{
			get
			{
				return _fddqdm;
			}
			set
			{
				_fddqdm = value;
			}
		}
  
		private string _fdlxdm;

        /// <summary>
        /// 属性:门店类型
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string FDLXDM
		{
			get
			{
				return _fdlxdm;
			}
			set
			{
				_fdlxdm = value;
			}
		}
  
		private string _dz;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string DZ
		{
			get
			{
				return _dz;
			}
			set
			{
				_dz = value;
			}
		}
  
		private string _lxdh;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string LXDH
		{
			get
			{
				return _lxdh;
			}
			set
			{
				_lxdh = value;
			}
		}
  
		private string _lxr;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string LXR
		{
			get
			{
				return _lxr;
			}
			set
			{
				_lxr = value;
			}
		}
  
		/// <summary>
		/// A DATE column held as a string, with no parsing or format imposed here, so the text is
		/// whatever the code filling the object supplies; TYRQ, QDRQ, QCRQ and Scsj below behave
		/// the same way.
		/// </summary>
		private string _kyrq;

        [OracleDbTypeAttribute("DATE")]
		public string KYRQ
		{
			get
			{
				return _kyrq;
			}
			set
			{
				_kyrq = value;
			}
		}
  
		/// <summary>
		/// VARCHAR2 free text rather than a time type; no structure is enforced.
		/// </summary>
		private string _yysj;

        /// <summary>
        /// 属性:营业时间
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string YYSJ
		{
			get
			{
				return _yysj;
			}
			set
			{
				_yysj = value;
			}
		}
  
		/// <summary>
		/// Same name and NUMBER attribute as TM in CZYGROUPInfo and XTCZYModelInfo, and here too it
		/// is only stored.
		/// </summary>
		private string _tm;

        [OracleDbTypeAttribute("NUMBER")]
		public string TM
		{
			get
			{
				return _tm;
			}
			set
			{
				_tm = value;
			}
		}
  
		/// <summary>
		/// Shares its name and NUMBER type with the SYSID key of BFSYS_APPSInfo, but in FDDEF it is
		/// an ordinary column.
		/// </summary>
		private string _sysid;

        [OracleDbTypeAttribute("NUMBER")]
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
  
		/// <summary>
		/// The setting its comment describes would be stored here as the text "1" or "0"; the
		/// setter accepts any other string as well.
		/// </summary>
		private string _qdbj;

        /// <summary>
        /// 属性:签到每天生成单号 1 都生成 0 只有重启时才生成
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string QDBJ
		{
			get
			{
				return _qdbj;
			}
			set
			{
				_qdbj = value;
			}
		}
  
		/// <summary>
		/// A NUMBER flag held as text, with no restriction on its value.
		/// </summary>
		private string _rcl_flag;

        [OracleDbTypeAttribute("NUMBER")]
		public string RCL_FLAG
		{
			get
			{
				return _rcl_flag;
			}
			set
			{
				_rcl_flag = value;
			}
		}
  
		/// <summary>
		/// This is the column the POSSVR_BJ comment refers to; the class gives FDQC no special
		/// handling, and its setter overwrites it like any other.
		/// </summary>
		private string _fdqc;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string FDQC
		{
			get
			{
				return _fdqc;
			}
			set
			{
				_fdqc = value;
			}
		}
  
		private string _rptname;

        /// <summary>
        /// 属性:报表服务器
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string RPTNAME
		{
			get
			{
				return _rptname;
			}
			set
			{
				_rptname = value;
			}
		}
  
		private string _svr_shar;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string SVR_SHAR
		{
			get
			{
				return _svr_shar;
			}
			set
			{
				_svr_shar = value;
			}
		}
  
		private string _fax;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string FAX
		{
			get
			{
				return _fax;
			}
			set
			{
				_fax = value;
			}
		}
  
		private string _zip;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string ZIP
		{
			get
			{
				return _zip;
			}
			set
			{
				_zip = value;
			}
		}
  
		private string _gsh;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string GSH
		{
			get
			{
				return _gsh;
			}
			set
			{
				_gsh = value;
			}
		}
  
		private string _bank;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string BANK
		{
			get
			{
				return _bank;
			}
			set
			{
				_bank = value;
			}
		}
  
		private string _zh;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string ZH
		{
			get
			{
				return _zh;
			}
			set
			{
				_zh = value;
			}
		}
  
		private string _possvr_bj;

        /// <summary>
        /// 属性:不允许选择FDDEF.FDQC替换方式因为FDDEF.FDQC在上传时强制刷新
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string POSSVR_BJ
		{
			get
			{
				return _possvr_bj;
			}
			set
			{
				_possvr_bj = value;
			}
		}
  
		/// <summary>
		/// Kept as text, so "120.153" keeps exactly the digits given; no rounding, conversion or
		/// range check happens in this class.
		/// </summary>
		private string _lng;

        [OracleDbTypeAttribute("NUMBER")]
		public string LNG
		{
			get
			{
				return _lng;
			}
			set
			{
				_lng = value;
			}
		}
  
		/// <summary>
		/// Stored the same way as LNG; the two are independent properties, so one can be set while
		/// the other stays null.
		/// </summary>
		private string _lat;

        [OracleDbTypeAttribute("NUMBER")]
		public string LAT
		{
			get
			{
				return _lat;
			}
			set
			{
				_lat = value;
			}
		}
  
		private string _hh;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string HH
		{
			get
			{
				return _hh;
			}
			set
			{
				_hh = value;
			}
		}
  
		private string _region;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string REGION
		{
			get
			{
				return _region;
			}
			set
			{
				_region = value;
			}
		}
  
		/// <summary>
		/// A NUMBER measure held as a string; decimal separators or units in the text are not
		/// checked.
		/// </summary>
		private string _jzmj;

        [OracleDbTypeAttribute("NUMBER")]
		public string JZMJ
		{
			get
			{
				return _jzmj;
			}
			set
			{
				_jzmj = value;
			}
		}
  
		/// <summary>
		/// HSGS and SJGS are separate VARCHAR2 columns that share the same comment; setting one
		/// does not touch the other.
		/// </summary>
		private string _hsgs;

        /// <summary>
        /// 属性:用于对外惠顾分文件，多公司用
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string HSGS
		{
			get
			{
				return _hsgs;
			}
			set
			{
				_hsgs = value;
			}
		}
  
		private string _sjgs;

        /// <summary>
        /// 属性:用于对外惠顾分文件，多公司用
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string SJGS
		{
			get
			{
				return _sjgs;
			}
			set
			{
				_sjgs = value;
			}
		}
  
		private string _logopath;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string LOGOPATH
		{
			get
			{
				return _logopath;
			}
			set
			{
				_logopath = value;
			}
		}
  
		private string _srvid_hs;

        /// <summary>
        /// 属性:对外惠顾的服务器，多公司用
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string Srvid_hs
		{
			get
			{
				return _srvid_hs;
			}
			set
			{
				_srvid_hs = value;
			}
		}
  
		private string _wlzxbh;

        /// <summary>
        /// 属性:对外提供惠顾用
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string Wlzxbh
		{
			get
			{
				return _wlzxbh;
			}
			set
			{
				_wlzxbh = value;
			}
		}
  
		private string _xtksjsny;

        /// <summary>
        /// 属性:多公司用
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string Xtksjsny
		{
			get
			{
				return _xtksjsny;
			}
			set
			{
				_xtksjsny = value;
			}
		}
  
		/// <summary>
		/// Ftpuser, Ftppwd and Ftpip are three independent strings; the class does not check that
		/// they are set together.
		/// </summary>
		private string _ftpuser;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string Ftpuser
		{
			get
			{
				return _ftpuser;
			}
			set
			{
				_ftpuser = value;
			}
		}
  
		private string _ftppwd;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string Ftppwd
		{
			get
			{
				return _ftppwd;
			}
			set
			{
				_ftppwd = value;
			}
		}
  
		/// <summary>
		/// Pswword is its own column, distinct from Ftppwd, and both are stored and returned as
		/// given.
		/// </summary>
		private string _pswword;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string Pswword
		{
			get
			{
				return _pswword;
			}
			set
			{
				_pswword = value;
			}
		}
  
		private string _ftpip;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string Ftpip
		{
			get
			{
				return _ftpip;
			}
			set
			{
				_ftpip = value;
			}
		}
  
		private string _scsj;

        [OracleDbTypeAttribute("DATE")]
		public string Scsj
		{
			get
			{
				return _scsj;
			}
			set
			{
				_scsj = value;
			}
		}
  
		/// <summary>
		/// Upper case again after the mixed-case run; a VARCHAR2 string stored with no format
		/// check.
		/// </summary>
		private string _filename_offline;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string FILENAME_OFFLINE
		{
			get
			{
				return _filename_offline;
			}
			set
			{
				_filename_offline = value;
			}
		}
  
		/// <summary>
		/// Held like KYRQ; nothing relates TYRQ to KYRQ or checks that one falls after the other.
		/// </summary>
		private string _tyrq;

        [OracleDbTypeAttribute("DATE")]
		public string TYRQ
		{
			get
			{
				return _tyrq;
			}
			set
			{
				_tyrq = value;
			}
		}
  
		private string _qdrq;

        [OracleDbTypeAttribute("DATE")]
		public string QDRQ
		{
			get
			{
				return _qdrq;
			}
			set
			{
				_qdrq = value;
			}
		}
  
		private string _qcrq;

        [OracleDbTypeAttribute("DATE")]
		public string QCRQ
		{
			get
			{
				return _qcrq;
			}
			set
			{
				_qcrq = value;
			}
		}
  
		private string _posid;

        [OracleDbTypeAttribute("NUMBER")]
		public string POSID
		{
			get
			{
				return _posid;
			}
			set
			{
				_posid = value;
			}
		}
  
		private string _fdjbbh;

        [OracleDbTypeAttribute("NUMBER")]
		public string FDJBBH
		{
			get
			{
				return _fdjbbh;
			}
			set
			{
				_fdjbbh = value;
			}
		}
  
		private string _jdnum;

        /// <summary>
        /// 属性:零售店编号
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string JDNUM
		{
			get
			{
				return _jdnum;
			}
			set
			{
				_jdnum = value;
			}
		}
  
		private string _wdnum;

        /// <summary>
        /// 属性:批发店编号
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string WDNUM
		{
			get
			{
				return _wdnum;
			}
			set
			{
				_wdnum = value;
			}
		}
  
		private string _kmdm;

        /// <summary>
        /// 属性:会计科目编码
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string KMDM
		{
			get
			{
				return _kmdm;
			}
			set
			{
				_kmdm = value;
			}
		}
  
		/// <summary>
		/// A NUMBER column as text; both an empty string and null are possible, and this class
		/// treats neither specially.
		/// </summary>
		private string _phzq;

        [OracleDbTypeAttribute("NUMBER")]
		public string PHZQ
		{
			get
			{
				return _phzq;
			}
			set
			{
				_phzq = value;
			}
		}
  
		private string _qybh;

        [OracleDbTypeAttribute("NUMBER")]
		public string QYBH
		{
			get
			{
				return _qybh;
			}
			set
			{
				_qybh = value;
			}
		}
  
		private string _wldw;

        /// <summary>
        /// 属性:三方物流单位
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string WLDW
		{
			get
			{
				return _wldw;
			}
			set
			{
				_wldw = value;
			}
		}
  
		/// <summary>
		/// Marked VARCHAR2 rather than DATE like KYRQ and TYRQ, though either way the property is a
		/// plain string.
		/// </summary>
		private string _phrq;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string PHRQ
		{
			get
			{
				return _phrq;
			}
			set
			{
				_phrq = value;
			}
		}
  
		private string _mobile;

        [OracleDbTypeAttribute("VARCHAR2")]
		public string MOBILE
		{
			get
			{
				return _mobile;
			}
			set
			{
				_mobile = value;
			}
		}
  
		/// <summary>
		/// ZCGS, SGGS and WGGS are NUMBER counts held as strings: adding "10" and "2" with + gives
		/// "102", not 12, so parse them before any arithmetic.
		/// </summary>
		private string _zcgs;

        /// <summary>
        /// 属性:自采次数
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string ZCGS
		{
			get
			{
				return _zcgs;
			}
			set
			{
				_zcgs = value;
			}
		}
  
		private string _sggs;

        /// <summary>
        /// 属性:实购次数
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string SGGS
		{
			get
			{
				return _sggs;
			}
			set
			{
				_sggs = value;
			}
		}
  
		private string _wggs;

        /// <summary>
        /// 属性:未购次数
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string WGGS
		{
			get
			{
				return _wggs;
			}
			set
			{
				_wggs = value;
			}
		}
  
		/// <summary>
		/// BPMCODE, EASCODE and EASCODE_PZ are unrelated strings as far as this class goes, and
		/// none is derived from another.
		/// </summary>
		private string _bpmcode;

        /// <summary>
        /// 属性:BPM编码
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string BPMCODE
		{
			get
			{
				return _bpmcode;
			}
			set
			{
				_bpmcode = value;
			}
		}
  
		private string _eascode;

        /// <summary>
        /// 属性:EAS编码
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string EASCODE
		{
			get
			{
				return _eascode;
			}
			set
			{
				_eascode = value;
			}
		}
  
		private string _eascode_pz;

        /// <summary>
        /// 属性:EAS凭证辅助核算
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string EASCODE_PZ
		{
			get
			{
				return _eascode_pz;
			}
			set
			{
				_eascode_pz = value;
			}
		}
  
		/// <summary>
		/// A NUMBER flag held as text; the class does not restrict it to two values.
		/// </summary>
		private string _isposdata;

        /// <summary>
        /// 属性:批发轻售机标志
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string ISPOSDATA
		{
			get
			{
				return _isposdata;
			}
			set
			{
				_isposdata = value;
			}
		}
  
		/// <summary>
		/// Although its comment describes a rule, the property is only VARCHAR2 storage, and the
		/// rule is not applied in this class.
		/// </summary>
		private string _fdbmsx;

        /// <summary>
        /// 属性:同一终端下其他加盟店不可调货
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string FDBMSX
		{
			get
			{
				return _fdbmsx;
			}
			set
			{
				_fdbmsx = value;
			}
		}
  
		private string _skdw;

        /// <summary>
        /// 属性:收款单位编码
        /// </summary>     
        [OracleDbTypeAttribute("VARCHAR2")]
		public string SKDW
		{
			get
			{
				return _skdw;
			}
			set
			{
				_skdw = value;
			}
		}
  
		/// <summary>
		/// The last column of the record, a NUMBER held as text and separate from DEPTID above.
		/// </summary>
		private string _deptid_pszx;

        /// <summary>
        /// 属性:所属配送中心
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
		public string DEPTID_PSZX
		{
			get
			{
				return _deptid_pszx;
			}
			set
			{
				_deptid_pszx = value;
			}
		}
  
    }
}
