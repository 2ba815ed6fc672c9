/// <summary>
/// 课程类型
/// </summary>
public enum CourseType
{
    /// <summary>
    /// Null sits at -1, outside the 0 to 5 run of course kinds, so it can mark an unset value
    /// without colliding with them.
    /// </summary>
    Null = -1,
    book = 0,
    song = 1,
    play = 2,
    test = 3,
    video = 4,
    music = 5,
}

/// <summary>
/// 身份
/// </summary>
public enum Identity
{
    /// <summary>
    /// Values are explicit and not in declaration order: admin 1, teacher 3, layoutteacher 4,
    /// adminteacher 5, with 2 unnamed; an int 2 cast to Identity is valid but nameless.
    /// </summary>
    none = -1,
    admin = 1,
    adminteacher = 5,
    layoutteacher = 4,
    teacher = 3,
}

/// <summary>
/// 内置音效
/// </summary>
public enum Music
{
    /// <summary>
    /// none is 0, the default of a Music field; BaseMusic.Open turns a member into a Resources path
    /// through ResourcePool.GetMusic.
    /// </summary>
    none,
    click,
}

/// <summary>
/// 网络接口
/// </summary>
public enum NetWork
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting or reordering one
    /// shifts the number of every later member.
    /// </summary>
    CaptchaImage,
    Login,
    GetInfo,
    GetAppVersion,
    Orders,
    Detail,
    UnLockOrder,
    SubmitComment,
    CheckWorks,
    OrganizationList,
    SelectStudentInfoByOrganizationId,
    SelectStudentDetailInfo,
    GetTeacherInfoListByParams,
    GetTeacherDetailInfo,
    GetClassInfoListByParams,
    ClassDetail,
    GetClassDetailByClassId,
    BindingStudentListByPhoneNumber,
    CreateTeacherByOrganization,
    UpdateTeacherBasicById,
    CreateClassInfo,
    GetStageStructure,
    QueryStudentUnlockList,
    BatchAddStudyPlan,
    UnlockStudentCourse,
    QueryStudyPlanByClassId,
    DeleteStudyPlan,
    AddStudyPlan,
    UnLockUnitStudyPlan,
    BeginClass,
    EndingClass,
    QueryStudentTaskList,
    UpdateTeacherHeadImg,
    UpdateClassInfoById,
    AddOrganizationOrderApply,
    QueryOrganizationOrderApply,
    UpdateOrderApplyStatus,
    QueryAppReportRecordList,
    QueryOrganizationById,
    UpdateTeacherRole,
    UpdateOrganizationStatus,
    ClassNoticeList,
    UpdateClassNotice,
    UpdateStudentRemark,
}

/// <summary>
/// 资源类型
/// </summary>
public enum ResType
{
    /// <summary>
    /// ResType keys the objects ResManager opens and closes through its base manager.
    /// </summary>
    IdentityUserBtn,
    WorkListBtn,
    CommentDetailListBtn,
    LevelBtn,
    StudentToolList,
    FirmToolList,
    TeacherToolList,
    StudentClassTypeList,
    StudentOpenLevelList,
    TeacherDetailFirmLimitList,
    TeacherDetailLimitList,
    ClassDetailStudentList,
    ClassDetailTeacherList,
    ClassToolList,
    PopupToggle,
    ProjectUnit,
    ProjectCourse,
    ChargebackList,
    WorkToolList,
    WorkListJdBtn,
}

/// <summary>
/// 界面类型
/// </summary>
public enum UIType
{
    /// <summary>
    /// UIType keys the panels UIManager opens, activates and closes.
    /// </summary>
    Login,
    Main,
    Identity,
    Loading,
    UpDataView,
    AboutUs,
    NetWorkError,
    ClassData_Tool,
    ClassData_Detail,
    ClassData_DetailEdit,
    ClassData_project,
    ClassData_projectEdit,
    ClassData_WorkTool,
    ClassData_Work,
    ClassData_StudentsWorkTool,
    PopupClassMesage,
    TeacherData_Tool,
    TeacherData_Detail,
    TeacherData_Edit,
    StudentData_Tool,
    StudentData_Detail,
    Admin_Chargeback,
    Admin_WorkTool,
    Firm_FirmTool,
    Firm_FirmDetail,
    Firm_FirmStudentsAdd,
    Teacher_CommentWorks,
    Teacher_CommentDetail,
    Teacher_ReportWorks,
    Teacher_ReportDetail,
    PopupCommentLevel,
    PopupClassAddProject,
    HintInfoPopUp,
    PopupChoose,
    PopupChooseLevel,
}

namespace AssemblyCSharp.Assets.MVC
{
    /// <summary>
    /// 声音通道
    /// </summary>
    public enum MuseType
    {
        /// <summary>
        /// Each channel gets its own lazily created AudioSource in BaseMusic; only bg is set to
        /// loop.
        /// </summary>
        bg,
        Dubin,
        Effect,
    }

    /// <summary>
    /// 界面状态改变事件
    /// </summary>
    public delegate void StateChangedEvent(object _sender, UIState _newState, UIState _oldState);

    /// <summary>
    /// 界面状态
    /// </summary>
    public enum UIState
    {
        /// <summary>
        /// None is 0, so a default UIState reads as None.
        /// </summary>
        None,
        Initial,
        Loading,
        LoadingData,
        Ready,
        Closing,
    }
}
