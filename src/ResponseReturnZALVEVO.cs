using System.Collections.Generic;

namespace lorlatro.AutoManager
{
    /// <summary>
    /// 返回信息
    /// </summary>
    public class ResponseReturnZALVEVO
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public string errcode;
        /// <summary>
        /// 错误消息
        /// </summary>
        public string errmsg;

        /// <summary>
        /// list
        /// </summary>
        public List<DepartmentZALVEVO> cmplist;

    }
    /// <summary>
    /// 返回用户信息
    /// </summary>
    public class UserResponseReturnZALVEVO
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public string errcode;
        /// <summary>
        /// 错误消息
        /// </summary>
        public string errmsg;

        /// <summary>
        /// list
        /// </summary>
        public List<UserInfoZALVEVO> stafflist;
    }
    /// <summary>
    /// 组织信息
    /// </summary>
    public class DepartmentZALVEVO
    {
        /// <summary>
        /// 部门CODE
        /// </summary>
        public string code;
        /// <summary>
        /// 名称
        /// </summary>
        public string name;
        /// <summary>
        /// 层级
        /// </summary>
        public string level;
        /// <summary>
        /// 类型1，公司2，部门
        /// </summary>
        public string flag;
        /// <summary>
        /// 状态
        /// </summary>
        public string status;

    }

    /// <summary>
    /// 人员信息
    /// </summary>
    public class UserInfoZALVEVO
    {
        /// <summary>
        /// 员工登记CODE
        /// </summary>
        public string logincode;
        /// <summary>
        /// 身份证号
        /// </summary>
        public string idno;
        /// <summary>
        /// 员工姓名
        /// </summary>
        public string name;
        /// <summary>
        /// 员工状态
        /// </summary>
        public string status;
        /// <summary>
        /// 部门Code
        /// </summary>
        public string deptcode;
        /// <summary>
        /// 员工联系电话
        /// </summary>
        public string mobile;
        /// <summary>
        /// 员工邮箱
        /// </summary>
        public string email;
        /// <summary>
        /// 入职日期
        /// </summary>
        public string entrytime;
        /// <summary>
        /// 离职日期
        /// </summary>
        public string leavedate;
    
    }


}
