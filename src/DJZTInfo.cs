/*
 * Maps rows of the DJZT table to objects for the attribute-driven DAO and ConvertToModel in
 * ManagerBase. ModelDescription names the table, PrimaryKey marks MSGID, JLBH and CZYGRPID as a
 * three-part key, and OracleDbType records each column's database type. Every value is held as a
 * string, NUMBER columns included, so callers convert numbers themselves.
 */
using System;
using DataProvider;

namespace lorlatro.AutoManager
{
    [Serializable]
    [ModelDescription(TableName = "DJZT")]
    public class DJZTInfo
    {
   
        //MSGID
        private string _msgid;
        //JLBH
        private string _jlbh;
        //DEPTID
        private string _deptid;
        //DISPLAY_JLBH
        private string _display_jlbh;
        //CZYGRPID
        private string _czygrpid;
        //FDBH
        private string _fdbh;
        //JYFLID
        private string _jyflid;

        /// <summary>
        /// MSGID
        /// </summary>
        [PrimaryKey]
        [OracleDbType("NUMBER")]
        public string MSGID
        {
            get { return _msgid; }
            set { _msgid = value; }
        }

        /// <summary>
        /// JLBH
        /// </summary>
        [PrimaryKey]
        [OracleDbType("NUMBER")]
        public string JLBH
        {
            get { return _jlbh; }
            set { _jlbh = value; }
        }

        /// <summary>
        /// DEPTID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string DEPTID
        {
            // DEPTID, FDBH and JYFLID are NUMBER columns outside the key, held as text like the
            // rest.
            get { return _deptid; }
            set { _deptid = value; }
        }

        /// <summary>
        /// DISPLAY_JLBH
        /// </summary>
        [OracleDbType("VARCHAR2")]
        public string DISPLAY_JLBH
        {
            get { return _display_jlbh; }
            set { _display_jlbh = value; }
        }

        /// <summary>
        /// CZYGRPID
        /// </summary>
        [PrimaryKey]
        [OracleDbType("NUMBER")]
        public string CZYGRPID
        {
            get { return _czygrpid; }
            set { _czygrpid = value; }
        }

        /// <summary>
        /// FDBH
        /// </summary>
        [OracleDbType("NUMBER")]
        public string FDBH
        {
            get { return _fdbh; }
            set { _fdbh = value; }
        }

        /// <summary>
        /// JYFLID
        /// </summary>
        [OracleDbType("NUMBER")]
        public string JYFLID
        {
            get { return _jyflid; }
            set { _jyflid = value; }
        }

        /// <summary>
        /// ConvertToModel needs this parameterless constructor for its new() constraint; every
        /// column starts null.
        /// </summary>
        public DJZTInfo()
        {
        }

        /// <summary>
        /// Sets just the three PrimaryKey properties through their setters; all other columns stay
        /// null.
        /// </summary>
        public DJZTInfo(string pk_MSGID, string pk_JLBH, string pk_CZYGRPID)
        {
            MSGID = pk_MSGID;
            JLBH = pk_JLBH;
            CZYGRPID = pk_CZYGRPID;
        }
    }
}
