/*
 * Maps rows of ZS_DJSPITEM to objects for the DAO and ConvertToModel in ManagerBase. Five
 * properties carry PrimaryKey and together identify a row: JLBH, ID, DM, SBID and SEQUE; the rest
 * are plain columns. All values are strings whatever the column type, so NUMBER and DATE values
 * come in as text and are parsed or formatted by the caller or by ConvertToModel.
 */
using System;
using DataProvider;

namespace lorlatro.AutoManager
{
    [Serializable]
    [ModelDescription(TableName = "ZS_DJSPITEM")]
    public class ZS_DJSPITEMInfo
    {
   
        //JLBH
        private string _jlbh;
        //ID
        private string _id;
        //DM
        private string _dm;
        //SBID
        private string _sbid;
        //SEQUE
        private string _seque;
        //SPGWID
        private string _spgwid;
        //SPR
        private string _spr;
        //SPRMC
        private string _sprmc;
        //SPSJ
        private string _spsj;
        //SPJG
        private string _spjg;
        //SPYJ
        private string _spyj;
        //QXR
        private string _qxr;
        //QXRMC
        private string _qxrmc;
        //QXSJ
        private string _qxsj;
        //QXYY
        private string _qxyy;
        //NEXTID
        private string _nextid;
        //WCBJ
        private string _wcbj;
        //MSGID
        private string _msgid;
        //SPLY
        private string _sply;
        //SPDJ
        private string _spdj;
        //RESULT
        private string _result;
        //STATUS
        private string _status;
        /// <summary>
        /// JLBH
        /// </summary>
        [PrimaryKey]
        [OracleDbType("NUMBER")]
        public string JLBH
        {
            // JLBH is the first of the five key columns; a row is identified only by all five
            // together.
            get { return _jlbh; }
            set { _jlbh = value; }
        }

        /// <summary>
        /// ID
        /// </summary>
        [PrimaryKey]
        [OracleDbType("NUMBER")]
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// DM
        /// </summary>
        [PrimaryKey]
        [OracleDbType("VARCHAR2")]
        public string DM
        {
            // DM is the only VARCHAR2 column in the key. The other four are NUMBER but held as
            // strings, so "01" and "1" differ here even though the column is numeric.
            get { return _dm; }
            set { _dm = value; }
        }

        /// <summary>
        /// SBID
        /// </summary>
        [PrimaryKey]
        [OracleDbType("NUMBER")]
        public string SBID
        {
            get { return _sbid; }
            set { _sbid = value; }
        }

        /// <summary>
        /// SEQUE
        /// </summary>
        [PrimaryKey]
        [OracleDbType("NUMBER")]
        public string SEQUE
        {
            get { return _seque; }
            set { _seque = value; }
        }

        /// <summary>
        /// SPGWID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string SPGWID
        {
            get { return _spgwid; }
            set { _spgwid = value; }
        }

        /// <summary>
        /// SPR
        /// </summary>
        [OracleDbType("NUMBER")]
        public string SPR
        {
            get { return _spr; }
            set { _spr = value; }
        }

        /// <summary>
        /// SPRMC
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string SPRMC
        {
            get { return _sprmc; }
            set { _sprmc = value; }
        }

        /// <summary>
        /// SPSJ
        /// </summary>
        [OracleDbType("DATE")]
        public string SPSJ
        {
            // A DATE column held as text. When ConvertToModel fills it, Convert.ChangeType turns a
            // DateTime into a string using the current culture, so the format depends on that
            // culture.
            get { return _spsj; }
            set { _spsj = value; }
        }

        /// <summary>
        /// SPJG
        /// </summary>
        [OracleDbType("NUMBER")]
        public string SPJG
        {
            get { return _spjg; }
            set { _spjg = value; }
        }

        /// <summary>
        /// SPYJ
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string SPYJ
        {
            get { return _spyj; }
            set { _spyj = value; }
        }

        /// <summary>
        /// QXR
        /// </summary>
        [OracleDbType("NUMBER")]
        public string QXR
        {
            get { return _qxr; }
            set { _qxr = value; }
        }

        /// <summary>
        /// QXRMC
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string QXRMC
        {
            get { return _qxrmc; }
            set { _qxrmc = value; }
        }

        /// <summary>
        /// QXSJ
        /// </summary>
        [OracleDbType("DATE")]
        public string QXSJ
        {
            // QXSJ gets the same DATE-to-text handling as SPSJ.
            get { return _qxsj; }
            set { _qxsj = value; }
        }

        /// <summary>
        /// QXYY
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string QXYY
        {
            get { return _qxyy; }
            set { _qxyy = value; }
        }

        /// <summary>
        /// NEXTID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string NEXTID
        {
            get { return _nextid; }
            set { _nextid = value; }
        }

        /// <summary>
        /// WCBJ
        /// </summary>
        [OracleDbType("NUMBER")]
        public string WCBJ
        {
            get { return _wcbj; }
            set { _wcbj = value; }
        }

        /// <summary>
        /// MSGID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string MSGID
        {
            // MSGID is a plain column here, while DJZTInfo makes it part of its key.
            get { return _msgid; }
            set { _msgid = value; }
        }

        /// <summary>
        /// SPLY
        /// </summary>

        [OracleDbType("NUMBER")]
        public string SPLY
        {
            get { return _sply; }
            set { _sply = value; }
        }

        /// <summary>
        /// SPDJ
        /// </summary>

        [OracleDbType("NUMBER")]
        public string SPDJ
        {
            get { return _spdj; }
            set { _spdj = value; }
        }


        /// <summary>
        /// STATUS
        /// </summary>

        [OracleDbType("NUMBER")]
        public string STATUS
        {
            // ConvertToModel matches columns to properties by name, so declaring STATUS before
            // RESULT does not change which column fills which property.
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// RESULT
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string RESULT
        {
            // RESULT is VARCHAR2 and STATUS is NUMBER, yet both are plain strings on this side.
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// The parameterless constructor satisfies ConvertToModel's new() constraint and leaves
        /// every column null.
        /// </summary>
        public ZS_DJSPITEMInfo()
        {
        }

        /// <summary>
        /// Writes the five key values straight into the backing fields. The setters only assign, so
        /// this matches setting the properties. Arguments follow the key order JLBH, ID, DM, SBID,
        /// SEQUE.
        /// </summary>
        public ZS_DJSPITEMInfo(string pk_JLBH, string pk_ID, string pk_DM, string pk_SBID, string pk_SEQUE)
        {
            _jlbh = pk_JLBH;
            _id = pk_ID;
            _dm = pk_DM;
            _sbid = pk_SBID;
            _seque = pk_SEQUE;
        }
    }
}
