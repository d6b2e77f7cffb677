/*
 * Plain data holders for response payloads: error code and message, an access token with its
 * expiry, and lists of departments and users. Their lowercase field names such as errcode and
 * access_token are kept as they are. Values that look numeric, such as errcode, expires_in, id and
 * parentid, are strings. In UserInfo, department is a list while main_department is a single
 * value. CRM_STOREList holds one FDBH value.
 */
using System;
using System.Collections.Generic;

namespace lorlatro.AutoManager
{
    public class ResponseReturn
    {
        public string errcode;
        public string errmsg;
        public string access_token;
        public string expires_in;
        public List<Department> department;
        public List<UserInfo> userlist;
    }
    public class UserResponseReturn
    {
        public string errcode;
        public string errmsg;
        public List<UserInfo> userlist;
    }
    public class Department
    {
        public string id;
        public string name;
        public string parentid;
        public string order;
        public string name_en;

    }

    public class UserInfo
    {
        public string userid;
        public string name;
        public string mobile;
        public string email;
        public string status;
        public string main_department;
        public string external_position;
        public string position;
        public List<string> department;
    }
    public class CRM_STOREList
    {
        /// <summary>
        /// 分店编号
        /// </summary>
        public String FDBH;
    }
}
