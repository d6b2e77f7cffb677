/*
 * Holds one XTCZY row keyed by PERSON_ID, with LOGINNAME, LOGIN_PASSWORD, PWDRQ, TM and TBWXQXBJ
 * as ordinary string columns. Every other class here is named after its table plus Info, but this
 * one is tagged XTCZY while named XTCZYModelInfo, so the table name comes only from the attribute.
 */
using DataProvider;
using System;
namespace lorlatro.AutoManager
{
	[Serializable()]
	[ModelDescriptionAttribute(TableName = "XTCZY")]
	public class XTCZYModelInfo
	{
		public XTCZYModelInfo()
		{

		}


		/// <summary>
		/// Writes the backing field directly instead of going through PERSON_ID; that setter only
		/// stores the value, so the result is the same.
		/// </summary>
		public XTCZYModelInfo(string pk_PERSON_ID)
		{
			_person_id = pk_PERSON_ID;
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

        private string _loginname;

        [OracleDbTypeAttribute("VARCHAR2")]
        public string LOGINNAME
        {
            get
            {
                return _loginname;
            }
            set
            {
                _loginname = value;
            }
        }

        /// <summary>
        /// Stored and returned as given; this class performs no transformation or comparison of it.
        /// </summary>
        private string _login_password;

        [OracleDbTypeAttribute("VARCHAR2")]
        public string LOGIN_PASSWORD
        {
            get
            {
                return _login_password;
            }
            set
            {
                _login_password = value;
            }
        }

        /// <summary>
        /// A DATE column held as a string, with no parsing here.
        /// </summary>
        private string _pwdrq;

        [OracleDbTypeAttribute("DATE")]
        public string PWDRQ
        {
            get
            {
                return _pwdrq;
            }
            set
            {
                _pwdrq = value;
            }
        }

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
        /// A NUMBER flag held as text; the setter accepts values other than the two its comment
        /// describes.
        /// </summary>
        private string _tbwxqxbj;

        /// <summary>
        /// 属性:考核系统赋予了该员工新页面的操作。为1时允许更新，0时不可更新权限至离职返岗页面中。用于离线数据传过来时识别，已备提示用户。
        /// </summary>     
        [OracleDbTypeAttribute("NUMBER")]
        public string TBWXQXBJ
        {
            get
            {
                return _tbwxqxbj;
            }
            set
            {
                _tbwxqxbj = value;
            }
        }

    }
}
