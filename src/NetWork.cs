/*
 * Reply shapes for the server's JSON API, each derived from BaseData. Paged lists expose total and
 * rows, while single records expose data. Nested classes mirror nested objects, and the list types
 * reuse each other's row classes. The few properties without setters compute display values from
 * fields that are stored.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One student's record, with current classes, ended classes and unlocked reading levels kept as
/// separate lists. The two class lists share classInfoListData.
/// </summary>
public class StudentFirmData : BaseData
{
    public StudentFirmInfo data { get; set; }
    public class StudentFirmInfo
    {
        /// <summary>
        /// Ids tied to student users are long here and in the other types (userId, studentId,
        /// applicantId), while teacher userId is int.
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// 账号
        /// </summary>
        public string userPhone { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string userName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 备注名
        /// </summary>
        public string remarkName {
            // Read-only. A non-empty remark wins, otherwise the real name is used. For example,
            // remark "Tom" gives "Tom", while a null or empty remark gives userName, which may
            // itself be null.
            get {
                if (!string.IsNullOrEmpty(remark))
                {
                    return remark;
                }
                return userName;
            }
        }
        /// <summary>
        /// 性别
        /// </summary>
        public string userSex { get; set; }
        /// <summary>
        /// 年龄
        /// </summary>
        public string userAge { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string userHeadImg { get; set; }
        /// <summary>
        /// 当前班级
        /// </summary>
        public List<classInfoListData> classInfoList { get; set; }
        /// <summary>
        /// 当前阅读等级
        /// </summary>
        public List<unlockCourseListData> unlockCourseList { get; set; }
        /// <summary>
        /// 已结束班级
        /// </summary>
        public List<classInfoListData> classEndList { get; set; }
    }
    /// <summary>
    /// One unlock record for the student, with the unlocked level in unlockLevel. The list may hold
    /// several.
    /// </summary>
    public class unlockCourseListData
    {
        public int id { get; set; }
        /// <summary>
        /// 授课编号
        /// </summary>
        public string orderNumber { get; set; }
        /// <summary>
        /// 机构ID
        /// </summary>
        public int organizationId { get; set; }
        public long userId { get; set; }
        /// <summary>
        /// 解锁阅读等级
        /// </summary>
        public int unlockLevel { get; set; }
        public string createTime { get; set; }
        public string updateTime { get; set; }
        public int status { get; set; }
    }
    public class classInfoListData
    {
        /// <summary>
        /// 班级ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        public string className { get; set; }
        /// <summary>
        /// 班级等级
        /// </summary>
        public int classReadLevel { get; set; }
        /// <summary>
        /// 班任id
        /// </summary>
        public int classTeacherId { get; set; }
        /// <summary>
        /// 班任姓名
        /// </summary>
        public string classTeacherName { get; set; }
        /// <summary>
        /// 班级开班状态0未开班1已开班2上课3下课4已结束
        /// </summary>
        public int classStartsStatus { get; set; }
        /// <summary>
        /// Kept as object, so its shape is not fixed here and readers must inspect the value
        /// themselves.
        /// </summary>
        public object classSchedule { get; set; }
    }
}
/// <summary>
/// Teacher list reply. total is taken from the reply and is not derived from rows.Count.
/// </summary>
public class TeacherData : BaseData
{
    /// <summary>
    /// 教师数量
    /// </summary>
    public int total { get; set; }
    public List<TeacherInfo> rows { get; set; }
    public class TeacherInfo
    {
        public int userId { get; set; }
        public int roleId { get; set; }
        public int organizationId { get; set; }
        public string userName { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickName { get; set; }
        public string phonenumber { get; set; }
        public string sex { get; set; }
        /// <summary>
        /// Only "0" maps to 男 (male). Every other value, including null or empty, reads as 女
        /// (female).
        /// </summary>
        public string userSex {
            get {
                if (sex == "0")
                {
                    return "男";
                }
                return "女";
            }
        }

        public string avatar { get; set; }
        public string createTime { get; set; }
    }
}
/// <summary>
/// A teacher's profile together with the organizations they belong to and the roles they hold in
/// each.
/// </summary>
public class TeacherDataInfoAndLimit : BaseData
{
    public DataInfo data { get; set; }
    public class DataInfo
    {
        public class organizationBasic
        {
            public int organizationId { get; set; }
            public string organizationName { get; set; }
            public string organizationImg { get; set; }
            public List<roleBasic> roleBasicList { get; set; }
        }
        public class roleBasic
        {
            public string roleKey { get; set; }
            public bool open { get; set; }
            /// <summary>
            /// Maps roleKey onto Identity. An unknown, null or empty key falls through the switch
            /// and keeps the default, teacher, the same result as "teacher" itself, so an
            /// unexpected role never throws.
            /// </summary>
            public Identity identity {
                get
                {
                    Identity id = Identity.teacher;
                    switch (roleKey)
                    {
                        case "admin":
                            {
                                id = Identity.admin;
                            }
                            break;
                        case "adminteacher":
                            {
                                id = Identity.adminteacher;
                            }
                            break;
                        case "layoutteacher":
                            {
                                id = Identity.layoutteacher;
                            }
                            break;
                        case "teacher":
                            {
                                id = Identity.teacher;
                            }
                            break;
                    }
                    return id;
                }
            }
        }
        public int userId { get; set; }
        /// <summary>
        /// Left as object, unlike the int roleId in TeacherInfo, so it can hold null or any JSON
        /// value.
        /// </summary>
        public object roleId { get; set; }
        public string userName { get; set; }
        public string nickName { get; set; }
        public string phonenumber { get; set; }
        public string sex { get; set; }
        /// <summary>
        /// Same rule as TeacherInfo.userSex: only "0" is male.
        /// </summary>
        public string userSex {
            get {
                if (sex == "0")
                {
                    return "男";
                }
                return "女";
            }
        }

        public string avatar { get; set; }
        public List<organizationBasic> organizationBasicList { get; set; }
    }
}
/// <summary>
/// List form of a class, with the student count, class hours and teacher avatar. ClassDataInfo
/// below is the detail form, with full teacher and student lists.
/// </summary>
public class ClassData : BaseData
{
    public int total { get; set; }
    public List<ClassInfo> rows { get; set; }
    public class ClassInfo
    {
        public int id { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        public string className { get; set; }
        /// <summary>
        /// 课程类型(1：阅读等级课程;2：专项课程)
        /// </summary>
        public int classType { get; set; }
        /// <summary>
        /// 招生时间
        /// </summary>
        public string recruitStudentsTime { get; set; }
        /// <summary>
        /// 开课时间
        /// </summary>
        public string classStartsTime { get; set; }
        /// <summary>
        /// 班级结课日期
        /// </summary>
        public string classEndingTime { get; set; }
        /// <summary>
        /// 阅读教材等级
        /// </summary>
        public int classReadLevel { get; set; }
        /// <summary>
        /// 班任老师id
        /// </summary>
        public int classTeacherId { get; set; }
        /// <summary>
        /// 班任姓名
        /// </summary>
        public string classTeacherName { get; set; }
        /// <summary>
        /// 班任头像
        /// </summary>
        public string avatar { get; set; }
        /// <summary>
        /// 班级开班状态(0未开班1已开班2上课3下课4已结束)
        /// </summary>
        public int classStartsStatus { get; set; }
        /// <summary>
        /// 学生的数量
        /// </summary>
        public int studentCount { get; set; }
        /// <summary>
        /// 课时
        /// </summary>
        public int classHour { get; set; }
        /// <summary>
        /// 班级排课
        /// </summary>
        public object classSchedule { get; set; }
        public string createTime { get; set; }
        public string updateTime { get; set; }
        /// <summary>
        /// 授课老师信息
        /// </summary>
        public object teacherInfo { get; set; }
    }
}
/// <summary>
/// Detail of one class. Its members reuse TeacherData.TeacherInfo and StudentData.StudentInfo, so
/// their fields match the list replies.
/// </summary>
public class ClassDataInfo : BaseData
{
    public DataInfo data { get; set; }
    public class DataInfo
    {
        /// <summary>
        /// 班级ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        public string className { get; set; }
        /// <summary>
        /// 班任老师id
        /// </summary>
        public int classTeacherId { get; set; }
        /// <summary>
        /// 班级阅读等级
        /// </summary>
        public int classReadLevel { get; set; }
        /// <summary>
        /// 班级开班状态(0未开班1已开班2上课3下课4已结束)
        /// </summary>
        public int classStartsStatus { get; set; }
        /// <summary>
        /// 班级排课
        /// </summary>
        public object classSchedule { get; set; }
        public string createTime { get; set; }
        /// <summary>
        /// 开课时间日期
        /// </summary>
        public string classStartsTime { get; set; }
        /// <summary>
        /// 班级结课日期
        /// </summary>
        public string classEndingTime { get; set; }
        /// <summary>
        /// 老师信息返回基本的数据
        /// </summary>
        public List<TeacherData.TeacherInfo> teacherBasicList { get; set; }
        /// <summary>
        /// 学生信息返回基本的数据
        /// </summary>
        public List<StudentData.StudentInfo> studentBasicsList { get; set; }
    }
}
/// <summary>
/// Each row is one student's submission for a class task, linked by classTaskId, planId and listId.
/// commentStatus, commentText and commentAudio hold the teacher's review.
/// </summary>
public class ClassWorkData : BaseData
{
    public int total { get; set; }
    public List<ClassWorkInfo> rows { get; set; }
    public class ClassWorkInfo
    {
        public int classTaskId { get; set; }
        public int planId { get; set; }
        public int listId { get; set; }
        public string readCnName { get; set; }
        public string taskReadNumber { get; set; }
        public long studentId { get; set; }
        public int worksId { get; set; }
        public string createTime { get; set; }
        /// <summary>
        /// 评阅
        /// </summary>
        public int commentStatus { get; set; }
        /// <summary>
        /// 给学生的评语
        /// </summary>
        public string commentText { get; set; }
        /// <summary>
        /// 给学生的评语音频
        /// </summary>
        public string commentAudio { get; set; }
        public List<int> teacherIdList { get; set; }
    }
}

/// <summary>
/// Groups submissions by task. Each WorkListData is one assigned reading, with per-student details
/// in studentTaskDetailList.
/// </summary>
public class ClassWorkList : BaseData
{
    public List<WorkListData> data { get; set; }
    public class WorkListData
    {
        public int id { get; set; }
        public int classId { get; set; }
        public string taskReadNumber { get; set; }
        public int taskReadUnit { get; set; }
        public int planId { get; set; }
        public List<int> teacherIdList { get; set; }
        public List<ClassWorkStudentData> studentTaskDetailList { get; set; }
        /// <summary>
        /// Extends StudentInfo, so each entry carries the student's basic fields plus the task,
        /// work and review fields added here.
        /// </summary>
        public class ClassWorkStudentData : StudentData.StudentInfo
        {
            public int commentStatus;
            public int studentTaskId { get; set; }
            public long studentUserId { get; set; }
            public int twacId { get; set; }
            public int worksId { get; set; }
            /// <summary>
            /// 给学生的评语
            /// </summary>
            public string commentText { get; set; }
            /// <summary>
            /// 给学生的评语音频
            /// </summary>
            public string commentAudio { get; set; }
        }
    }
}
/// <summary>
/// Refund requests. Each row links the order number and shop item to the applying user and to the
/// student's basic data.
/// </summary>
public class ChargebackData : BaseData
{
    /// <summary>
    /// 退费数量
    /// </summary>
    public int total { get; set; }
    public List<ChargebackInfo> rows { get; set; }
    public class ChargebackInfo
    {
        public int id { get; set; }
        /// <summary>
        /// 授课编号
        /// </summary>
        public string orderNumber { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string shopName { get; set; }
        /// <summary>
        /// 机构Id
        /// </summary>
        public int organizationId { get; set; }
        /// <summary>
        /// 审核状态 0：待审核、1：已通过、2：不通过  3发送异常
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 退费原因
        /// </summary>
        public string chargeBackCause { get; set; }
        /// <summary>
        /// 申请人id
        /// </summary>
        public long applicantId { get; set; }
        /// <summary>
        /// Typed as object, like updateTime below, so it can hold null or any JSON value.
        /// </summary>
        public object approverId { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { get; set; }
        public object updateTime { get; set; }
        /// <summary>
        /// 学生信息返回基本的数据
        /// </summary>
        public StudentData.StudentInfo studentBasic { get; set; }
    }
}

/// <summary>
/// Requests to re-check a submission, identified by worksId and listId, with the reporting user,
/// the reason and the outcome in checkStatus and message.
/// </summary>
public class WorkRecheckData : BaseData
{
    public int total { get; set; }
    public List<WorkRecheckInfo> rows { get; set; }
    public class WorkRecheckInfo
    {
        public int id { get; set; }
        public int worksId { get; set; }
        public long reportUserId { get; set; }
        public string reportContent { get; set; }
        /// <summary>
        /// 审核状态 0：待审核、1：已通过、2：不通过  3发送异常
        /// </summary>
        public int checkStatus { get; set; }
        public string createTime { get; set; }
        /// <summary>
        /// 反馈信息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 是那次作业
        /// </summary>
        public int listId { get; set; }
        /// <summary>
        /// 学生信息返回基本的数据
        /// </summary>
        public StudentData.StudentInfo studentBasic { get; set; }
    }
}

/// <summary>
/// An organization's contact details and teacher and student totals. Here commentStatus and
/// checkStatus are organization-wide 0/1 switches, not the per-record states used by the same names
/// elsewhere.
/// </summary>
public class FirmDetailData : BaseData
{
    public FirmDetailInfo data { get; set; }
    public class FirmDetailInfo
    {
        /// <summary>
        /// 机构名称
        /// </summary>
        public string organizationName { get; set; }
        /// <summary>
        /// 机构电话
        /// </summary>
        public string organizationTelephone { get; set; }
        /// <summary>
        /// 机构联系人
        /// </summary>
        public string organizationLinkman { get; set; }
        /// <summary>
        /// 机构Logo
        /// </summary>
        public string organizationImg { get; set; }
        /// <summary>
        /// 是否可以评阅  0：关、1：开
        /// </summary>
        public int commentStatus { get; set; }
        /// <summary>
        /// 是否可以申请重新检测  0：关、1：开
        /// </summary>
        public int checkStatus { get; set; }
        //教师数量、
        public int teacherCount { get; set; }
        public int studentCount { get; set; }
    }
}
/// <summary>
/// Class notices. Each row carries only the class id, text and creation time, with no id of its
/// own.
/// </summary>
public class ClassNoticeData : BaseData
{
    public int total { get; set; }
    public List<ClassNoticeInfo> rows { get; set; }
    public class ClassNoticeInfo
    {
        public int classId { get; set; }
        /// <summary>
        /// 通知内容
        /// </summary>
        public string noticeContent { get; set; }
        public string createTime { get; set; }
    }
}
