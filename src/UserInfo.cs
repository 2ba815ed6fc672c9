/*
 * User account as sent by the server, with a department, a list of roles and flags. Each role maps
 * its roleKey text to an Identity value, and its organizationIdList lists the organizations that
 * the role can act for.
 */
using System.Collections.Generic;

/// <summary>
/// 用户下的角色权限
/// </summary>
public class UserInfo
{
    public object searchValue { get; set; }
    public string createBy { get; set; }
    public string createTime { get; set; }
    public object updateBy { get; set; }
    public string updateTime { get; set; }
    public object remark { get; set; }
    public object dataScope { get; set; }
    /// <summary>
    /// The @ prefix lets the keyword params serve as the member name.
    /// </summary>
    public List<object> @params { get; set; }
    public int userId { get; set; }
    public int deptId { get; set; }
    public string userName { get; set; }
    public string nickName { get; set; }
    public string email { get; set; }
    public string phonenumber { get; set; }
    public string sex { get; set; }
    public string avatar { get; set; }
    public string password { get; set; }
    public object salt { get; set; }
    public string status { get; set; }
    public string delFlag { get; set; }
    public string loginIp { get; set; }
    public object loginDate { get; set; }

    public DeptData dept { get; set; }

    /// <summary>
    /// Department record; most of its fields are untyped objects, so only deptId, parentId and the
    /// string fields have a fixed type.
    /// </summary>
    public class DeptData
    {
        public object searchValue { get; set; }
        public object createBy { get; set; }
        public object createTime { get; set; }
        public object updateBy { get; set; }
        public object updateTime { get; set; }
        public object remark { get; set; }
        public object dataScope { get; set; }
        public List<object> @params { get; set; }
        public int deptId { get; set; }
        public int parentId { get; set; }
        public object ancestors { get; set; }
        public string deptName { get; set; }
        public string orderNum { get; set; }
        public string leader { get; set; }
        public object phone { get; set; }
        public object email { get; set; }
        public string status { get; set; }
        public object delFlag { get; set; }
        public object parentName { get; set; }
        public List<object> children { get; set; }
    }

    /// <summary>
    /// 身份列表
    /// </summary>
    public List<RolesData> roles { get; set; }

    /// <summary>
    /// One role of the user. IdentityView builds one row per RolesData and reads identity, roleName
    /// and organizationIdList from it.
    /// </summary>
    public class RolesData
    {
        /// <summary>
        /// 身份检索
        /// </summary>
        public object searchValue { get; set; }
        public object createBy { get; set; }
        public object createTime { get; set; }
        public object updateBy { get; set; }
        public object updateTime { get; set; }
        public object remark { get; set; }
        /// <summary>
        /// 数据权限
        /// </summary>
        public string dataScope { get; set; }
        /// <summary>
        /// Again uses the @ prefix, because params is a C# keyword.
        /// </summary>
        public List<object> @params { get; set; }
        /// <summary>
        /// 身份id
        /// </summary>
        public int roleId { get; set; }
        /// <summary>
        /// 身份名称
        /// </summary>
        public string roleName { get; set; }
        /// <summary>
        /// 身份标识符
        /// </summary>
        public string roleKey { get; set; }
        /// <summary>
        /// 角色所属机构Id
        /// </summary>
        public List<int> organizationIdList { get; set; }

        /// <summary>
        /// Maps roleKey by exact, case-sensitive match: "admin", "adminteacher", "layoutteacher"
        /// and "teacher" give the matching value. Any other key, including null or "Admin", falls
        /// back to teacher, so an unknown role is treated as a teacher.
        /// </summary>
        public Identity identity { get {
                Identity _identity=Identity.teacher;
                switch (this.roleKey)
                {
                    case "admin":
                        _identity = Identity.admin;
                        break;
                    case "adminteacher":
                        _identity = Identity.adminteacher;
                        break;
                    case "layoutteacher":
                        _identity = Identity.layoutteacher;
                        break;
                    case "teacher":
                        _identity = Identity.teacher;
                        break;
                }
                return _identity;
            } }

        public string roleSort { get; set; }
        public string status { get; set; }
        public object delFlag { get; set; }
        public bool flag { get; set; }
        public object menuIds { get; set; }
        public object deptIds { get; set; }
        /// <summary>
        /// A separate boolean sent with the role; identity is derived from roleKey alone and does
        /// not read it.
        /// </summary>
        public bool admin { get; set; }
    }

    /// <summary>
    /// 身份Id
    /// </summary>
    public object roleIds { get; set; }
    /// <summary>
    /// 角色组
    /// </summary>
    public object postIds { get; set; }
    /// <summary>
    /// Account-level admin flag, separate from the roles list and from each role's own admin flag.
    /// </summary>
    public bool admin { get; set; }
}
