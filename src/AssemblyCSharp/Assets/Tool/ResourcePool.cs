/*
 * Holds only static helpers and shared state, so it works as a lookup table rather than as a scene
 * component. It maps request kinds to server URLs, and UI or list-item names to prefab paths. It
 * finds a reading entry in the UserData singleton's course tree, and builds local data folders
 * under Global.thisFile, creating them when they are missing. It also returns relative folder
 * names for remote and local media, and checks whether a JSON file already exists in the started
 * or completed download folders. Name lookups return string.Empty when nothing matches, and the
 * enum overloads go through ToString, so enum member names must match the string cases exactly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using AssemblyCSharp.Assets.Tool.DownLoad;
using AssemblyCSharp.Assets.MVC;

namespace AssemblyCSharp.Assets.Tool
{
    public class ResourcePool : MonoBehaviour
    {
        /// <summary>
        /// Prefix put in front of every path returned by GetFileRes and GetFileResContent, so
        /// moving the prefab root means changing only this constant.
        /// </summary>
        private const string UI_PREFAB = "Prefabs/";
        /// <summary>
        /// Prefix used by GetMusic to build sound effect paths.
        /// </summary>
        private const string UI_MUSIC = "Music/";
        private const string UI_IMAGE = "Images/";
        /// <summary>
        /// Returns the full endpoint URL for a request kind by a plain switch. Every case repeats
        /// the same scheme, host, port and prod-api prefix, so pointing the app at another server
        /// means editing each case. A value with no case falls through and returns string.Empty, so
        /// a newly added NetWork member gives an empty URL until a case is written for it.
        /// </summary>
        public static string GetNetWorkPath(NetWork _netWork)
        {
            // Starts empty so that an unmatched value returns an empty string instead of null.
            string path = string.Empty;
            switch (_netWork)
            {
                case NetWork.CaptchaImage:
                    path = "http://api.example:8091/prod-api/captchaImage";
                    break;
                case NetWork.Login:
                    path = "http://api.example:8091/prod-api/login";
                    break;
                case NetWork.GetInfo:
                    path = "http://api.example:8091/prod-api/getInfo";
                    break;
                case NetWork.GetAppVersion:
                    path = "http://api.example:8091/prod-api/system/versioninfo/getAppVersion";
                    break;
                case NetWork.Orders:
                    path = "http://api.example:8091/prod-api/teachers/worksapplycomment/list";
                    break;
                case NetWork.Detail:
                    path = "http://api.example:8091/prod-api/teachers/worksapplycomment/detail";
                    break;
                case NetWork.UnLockOrder:
                    path = "http://api.example:8091/prod-api/teachers/worksapplycomment/unLockOrder";
                    break;
                case NetWork.SubmitComment:
                    path = "http://api.example:8091/prod-api/teachers/worksapplycomment/submitComment";
                    break;
                case NetWork.CheckWorks:
                    path = "http://api.example:8091/prod-api/teachers/worksapplycomment/checkWorks";
                    break;
                case NetWork.OrganizationList:
                    path = "http://api.example:8091/prod-api/base/organization/list";
                    break;
                case NetWork.SelectStudentInfoByOrganizationId:
                    path = "http://api.example:8091/prod-api/base/organization/selectStudentInfoByOrganizationId";
                    break;
                case NetWork.SelectStudentDetailInfo:
                    path = "http://api.example:8091/prod-api/base/user/selectStudentDetailInfo";
                    break;
                case NetWork.GetTeacherInfoListByParams:
                    path = "http://api.example:8091/prod-api/system/user/getTeacherInfoListByParams";
                    break;
                case NetWork.GetTeacherDetailInfo:
                    path = "http://api.example:8091/prod-api/system/user/getTeacherDetailInfo";
                    break;
                case NetWork.GetClassInfoListByParams:
                    path = "http://api.example:8091/prod-api/class/classinfo/getClassInfoListByParams";
                    break;
                case NetWork.GetClassDetailByClassId:
                    path = "http://api.example:8091/prod-api/class/classinfo/getClassDetailByClassId";
                    break;
                case NetWork.ClassDetail:
                    path = "http://api.example:8091/prod-api/class/classinfo/classDetail";
                    break;
                case NetWork.BindingStudentListByPhoneNumber:
                    path = "http://api.example:8091/prod-api/base/user/bindingStudentListByPhoneNumber";
                    break;
                case NetWork.CreateTeacherByOrganization:
                    path = "http://api.example:8091/prod-api/base/organization/createTeacherByOrganization";
                    break;
                case NetWork.UpdateTeacherBasicById:
                    path = "http://api.example:8091/prod-api/system/user/updateTeacherBasicById";
                    break;
                case NetWork.CreateClassInfo:
                    path = "http://api.example:8091/prod-api/class/classinfo/createClassInfo";
                    break;
                case NetWork.GetStageStructure:
                    path = "http://api.example:8091/prod-api/base/read/getStageStructure";
                    break;
                case NetWork.QueryStudentUnlockList:
                    path = "http://api.example:8091/prod-api/base/organizationunlockcourse/queryStudentUnlockList";
                    break;
                case NetWork.BatchAddStudyPlan:
                    path = "http://api.example:8091/prod-api/class/classinfo/batchAddStudyPlan";
                    break;
                case NetWork.UnlockStudentCourse:
                    path = "http://api.example:8091/prod-api/base/organizationunlockcourse/unlockStudentCourse";
                    break;
                case NetWork.QueryStudyPlanByClassId:
                    path = "http://api.example:8091/prod-api/class/classinfo/queryStudyPlanByClassId";
                    break;
                case NetWork.DeleteStudyPlan:
                    path = "http://api.example:8091/prod-api/class/classinfo/deleteStudyPlan";
                    break;
                case NetWork.AddStudyPlan:
                    path = "http://api.example:8091/prod-api/class/classinfo/addStudyPlan";
                    break;
                case NetWork.UnLockUnitStudyPlan:
                    path = "http://api.example:8091/prod-api/class/classinfo/UnLockUnitStudyPlan";
                    break;
                case NetWork.BeginClass:
                    path = "http://api.example:8091/prod-api/class/classinfo/beginClass";
                    break;
                case NetWork.EndingClass:
                    path = "http://api.example:8091/prod-api/class/classinfo/endingClass";
                    break;
                case NetWork.QueryStudentTaskList:
                    path = "http://api.example:8091/prod-api/class/classinfo/queryStudentTaskList";
                    break;
                case NetWork.UpdateTeacherHeadImg:
                    path = "http://api.example:8091/prod-api/system/user/updateTeacherHeadImg";
                    break;
                case NetWork.UpdateClassInfoById:
                    path = "http://api.example:8091/prod-api/class/classinfo/updateClassInfoById";
                    break;
                case NetWork.AddOrganizationOrderApply:
                    path = "http://api.example:8091/prod-api/base/organizationorder/addOrganizationOrderApply";
                    break;
                case NetWork.QueryOrganizationOrderApply:
                    path = "http://api.example:8091/prod-api/base/organizationorder/queryOrganizationOrderApply";
                    break;
                case NetWork.UpdateOrderApplyStatus:
                    path = "http://api.example:8091/prod-api/base/organizationorder/updateOrderApplyStatus";
                    break;
                case NetWork.QueryAppReportRecordList:
                    path = "http://api.example:8091/prod-api/app/appreport/queryAppReportRecordList";
                    break;
                case NetWork.QueryOrganizationById:
                    path = "http://api.example:8091/prod-api/base/organization/queryOrganizationById";
                    break;
                case NetWork.UpdateTeacherRole:
                    path = "http://api.example:8091/prod-api/system/user/updateTeacherRole";
                    break;
                case NetWork.UpdateOrganizationStatus:
                    path = "http://api.example:8091/prod-api/base/organization/updateOrganizationStatus";
                    break;
                case NetWork.ClassNoticeList:
                    path = "http://api.example:8091/prod-api/class/classinfo/classNoticeList";
                    break;
                case NetWork.UpdateClassNotice:
                    path = "http://api.example:8091/prod-api/class/classinfo/updateClassNotice";
                    break;
                case NetWork.UpdateStudentRemark:
                    path = "http://api.example:8091/prod-api/base/organizationrelated/updateStudentRemark";
                    break;
            }

            return path;
        }


        /// <summary>
        /// Maps a screen or popup name to its prefab path. Matching is exact and case-sensitive,
        /// and an unknown name yields string.Empty. For example, "ClassData_Tool" goes to the
        /// ClassData case and returns "Prefabs/ClassData/ClassTool". The text before the underscore
        /// usually names the subfolder, but not always, so the case body is what decides the
        /// folder.
        /// </summary>
        public static string GetFileRes(string _uiType)
        {
            string path = string.Empty;
            switch (_uiType)
            {
                case "Login":
                    path = UI_PREFAB + "Login";
                    break;

                case "Main":
                    path = UI_PREFAB + "Main";
                    break;

                case "Identity":
                    path = UI_PREFAB + "Identity";
                    break;
                
                case "Loading":
                    path = UI_PREFAB + "Loading";
                    break;

                case "AboutUs":
                    path = UI_PREFAB + "AboutUs";
                    break;

                case "UpDataView":
                    path = UI_PREFAB + "UpDataView";
                    break;

                case "NetWorkError":
                    path = UI_PREFAB + "NetWorkError";
                    break;

                // ClassData entries drop the "ClassData_" key prefix and use their own file names,
                // so the key and the file name differ.
                case "ClassData_Tool":
                    path = UI_PREFAB + "ClassData/ClassTool";
                    break;

                case "ClassData_Detail":
                    path = UI_PREFAB + "ClassData/ClassDetail";
                    break;

                case "ClassData_DetailEdit":
                    path = UI_PREFAB + "ClassData/ClassDetailEdit";
                    break;

                case "ClassData_project":
                    path = UI_PREFAB + "ClassData/ClassProject";
                    break;

                // Although keyed under ClassData, this prefab lives in the StudentData folder.
                case "ClassData_StudentsWorkTool":
                    path = UI_PREFAB + "StudentData/StudentsWorkTool";
                    break;

                // The key keeps the spelling "Mesage", so a caller spelling it "Message" gets an
                // empty path.
                case "PopupClassMesage":
                    path = UI_PREFAB + "Popup/PopupClassMesage";
                    break;

                case "ClassData_projectEdit":
                    path = UI_PREFAB + "ClassData/ClassProjectEdit";
                    break;

                case "ClassData_WorkTool":
                    path = UI_PREFAB + "ClassData/ClassUserWorkTool";
                    break;

                case "ClassData_Work":
                    path = UI_PREFAB + "ClassData/ClassWorkTool";
                    break;

                case "TeacherData_Tool":
                    path = UI_PREFAB + "TeacherData/TeacherTool";
                    break;

                case "TeacherData_Detail":
                    path = UI_PREFAB + "TeacherData/TeacherDetail";
                    break;

                case "TeacherData_Edit":
                    path = UI_PREFAB + "TeacherData/TeacherEdit";
                    break;

                case "StudentData_Tool":
                    path = UI_PREFAB + "StudentData/StudentsTool";
                    break;

                case "StudentData_Detail":
                    path = UI_PREFAB + "StudentData/StudentsDetail";
                    break;

                case "Teacher_CommentWorks":
                    path = UI_PREFAB + "Teacher/CommentWorks";
                    break;

                case "Teacher_CommentDetail":
                    path = UI_PREFAB + "Teacher/CommentDetail";
                    break;

                case "Teacher_ReportWorks":
                    path = UI_PREFAB + "Teacher/ReportWorks";
                    break;

                case "Teacher_ReportDetail":
                    path = UI_PREFAB + "Teacher/ReportDetail";
                    break;

                case "Admin_Chargeback":
                    path = UI_PREFAB + "Admin/Chargeback";
                    break;

                case "Admin_WorkTool":
                    path = UI_PREFAB + "Admin/WorkTool";
                    break;

                case "Firm_FirmTool":
                    path = UI_PREFAB + "Firm/FirmTool";
                    break;

                case "Firm_FirmDetail":
                    path = UI_PREFAB + "Firm/FirmDetail";
                    break;

                case "Firm_FirmStudentsAdd":
                    path = UI_PREFAB + "Firm/FirmStudentsAdd";
                    break;

                case "PopupCommentLevel":
                    path = UI_PREFAB + "Popup/PopupCommentLevel";
                    break;

                case "HintInfoPopUp":
                    path = UI_PREFAB + "Popup/HintInfoPopUp";
                    break;

                case "PopupChoose":
                    path = UI_PREFAB + "Popup/PopupChoose";
                    break;

                case "PopupChooseLevel":
                    path = UI_PREFAB + "Popup/PopupChooseLevel";
                    break;

                // Its name starts with Popup, but this prefab sits in the ClassData folder, not
                // Popup.
                case "PopupClassAddProject":
                    path = UI_PREFAB + "ClassData/PopupClassAddProject";
                    break;
            }
            return path;
        }

        /// <summary>
        /// Enum overload: ToString yields the member name, so UIType.Login becomes "Login" and then
        /// "Prefabs/Login". Renaming a UIType member without renaming its string case makes this
        /// return an empty path.
        /// </summary>
        public static string GetFileRes(UIType _uiType)
        {
            return GetFileRes(_uiType.ToString());
        }

        /// <summary>
        /// Maps a list-item or button name to its prefab path. Every case in this switch uses the
        /// Content subfolder, so "LevelBtn" becomes "Prefabs/Content/LevelBtn". Unknown names
        /// return string.Empty.
        /// </summary>
        public static string GetFileResContent(string _uiType)
        {
            string path = string.Empty;
            switch (_uiType)
            {
                case "IdentityUserBtn":
                    path = UI_PREFAB + "Content/IdentityUserBtn";
                    break;

                case "WorkListBtn":
                    path = UI_PREFAB + "Content/WorkListBtn";
                    break;

                case "LevelBtn":
                    path = UI_PREFAB + "Content/LevelBtn";
                    break;

                case "CommentDetailListBtn":
                    path = UI_PREFAB + "Content/CommentDetailListBtn";
                    break;
                
                case "StudentToolList":
                    path = UI_PREFAB + "Content/StudentToolList";
                    break;
                
                case "FirmToolList":
                    path = UI_PREFAB + "Content/FirmToolList";
                    break;
                
                case "TeacherToolList":
                    path = UI_PREFAB + "Content/TeacherToolList";
                    break;
                
                case "StudentClassTypeList":
                    path = UI_PREFAB + "Content/StudentClassTypeList";
                    break;

                case "StudentOpenLevelList":
                    path = UI_PREFAB + "Content/StudentOpenLevelList";
                    break;

                case "TeacherDetailFirmLimitList":
                    path = UI_PREFAB + "Content/TeacherDetailFirmLimitList";
                    break;

                case "TeacherDetailLimitList":
                    path = UI_PREFAB + "Content/TeacherDetailLimitList";
                    break;

                case "ClassToolList":
                    path = UI_PREFAB + "Content/ClassToolList";
                    break;

                case "ClassDetailStudentList":
                    path = UI_PREFAB + "Content/ClassDetailStudentList";
                    break;

                case "ClassDetailTeacherList":
                    path = UI_PREFAB + "Content/ClassDetailTeacherList";
                    break;

                case "PopupToggle":
                    path = UI_PREFAB + "Content/PopupToggle";
                    break;

                case "ProjectUnit":
                    path = UI_PREFAB + "Content/ProjectUnit";
                    break;

                case "ProjectCourse":
                    path = UI_PREFAB + "Content/ProjectCourse";
                    break;

                case "ChargebackList":
                    path = UI_PREFAB + "Content/ChargebackList";
                    break;

                case "WorkToolList":
                    path = UI_PREFAB + "Content/WorkToolList";
                    break;

                case "WorkListJdBtn":
                    path = UI_PREFAB + "Content/WorkListJdBtn";
                    break;
            }
            return path;
        }

        /// <summary>
        /// Searches the UserData singleton's course tree in three levels (course, then unit, then
        /// reading) and returns the first reading whose readNumber equals the argument. It returns
        /// null when none matches. The search is linear in the total number of readings and runs on
        /// every call, so courseData must already be filled before it is called.
        /// </summary>
        public static StageData.CourseInfo GetCourse(string _readNumber)
        {
            for (int firstCount = 0; firstCount < DDOLSingleton<UserData>.Instance.courseData.Count; firstCount++)
            {
                // Only unitList is null-checked. A course without units is skipped, but courseData
                // itself and each readInfoList must be non-null, or a NullReferenceException is
                // thrown.
                if (DDOLSingleton<UserData>.Instance.courseData[firstCount].unitList != null)
                {
                    for (int secondCount = 0; secondCount < DDOLSingleton<UserData>.Instance.courseData[firstCount].unitList.Count; secondCount++)
                    {
                        for (int thirdCount = 0; thirdCount < DDOLSingleton<UserData>.Instance.courseData[firstCount].unitList[secondCount].readInfoList.Count; thirdCount++)
                        {
                            // Uses string equality, which is ordinal and case-sensitive. If two
                            // readings share a readNumber, the one earliest in course and unit
                            // order wins.
                            if (DDOLSingleton<UserData>.Instance.courseData[firstCount].unitList[secondCount].readInfoList[thirdCount].readNumber == _readNumber)
                            {
                                return DDOLSingleton<UserData>.Instance.courseData[firstCount].unitList[secondCount].readInfoList[thirdCount];
                            }
                        }
                    }
                }
            }

            // Reached when no course, unit or reading matched, including when courseData is empty.
            // Callers must check for null.
            return null;
        }

        /// <summary>
        /// Enum overload: the ResType member name is passed to the string lookup, so member names
        /// must equal the string cases above.
        /// </summary>
        public static string GetFileResContent(ResType _uiType)
        {
            return GetFileResContent(_uiType.ToString());
        }

        /// <summary>
        /// Only Music.click has a path, "Music/effectClick". Every other Music value, including
        /// none, returns string.Empty.
        /// </summary>
        public static string GetMusic(Music _music)
        {
            string path = string.Empty;
            if (_music == Music.click)
            {
                path = UI_MUSIC + "effectClick";
            }

            return path;
        }

        /// <summary>
        /// Ignores its argument and returns Music.none for every UI type.
        /// </summary>
        public static Music GetBgAudio(string _uiType)
        {
            return Music.none;
        }

        /// <summary>
        /// Static map from a string key to a UnityWebRequest. Being static, it is shared by every
        /// caller in the process, and entries stay until code removes them.
        /// </summary>
        public static Dictionary<string, UnityWebRequest> downReqMap = new Dictionary<string, UnityWebRequest>();
        /// <summary>
        /// Static map from a string key to a list of callbacks taking two strings. A list per key
        /// lets more than one caller register for the same key.
        /// </summary>
        public static Dictionary<string, List<Action<string, string>>> downReqAction = new Dictionary<string, List<Action<string, string>>>();

        /// <summary>
        /// Builds Global.thisFile + "/Data/" + id + "/" and creates that folder first if it is
        /// missing, so callers can write into the returned path at once. An id may hold slashes, as
        /// IsWorkExistsJson passes, so "5/R7" gives ".../Data/5/R7/". The existence check and
        /// creation run before the empty-id test.
        /// </summary>
        public static string GetDownLoadFileDirectory(string id)
        {
            if (!SystemIO.IsExistsDirectory(Global.thisFile + "/Data/" + id + "/"))
            {
                SystemIO.SaveDirectory(Global.thisFile + "/Data/" + id + "/");
            }

            // For an empty id the returned path avoids a doubled slash and is just the Data
            // folder, while the folder checked above was written with "//".
            if (id != "")
            {
                return Global.thisFile + "/Data/" + id + "/";
            }
            else
            {
                return Global.thisFile + "/Data/";
            }            
        }

        /// <summary>
        /// Returns the StartDownloadJsons folder, creating it if it is missing. IsDownLoadJson and
        /// IsWorkDownLoadJson look for their files here.
        /// </summary>
        public static string GetJsonDownLoadFile()
        {
            if (!SystemIO.IsExistsDirectory(Global.thisFile + "/Data/StartDownloadJsons/"))
            {
                SystemIO.SaveDirectory(Global.thisFile + "/Data/StartDownloadJsons/");
            }

            return Global.thisFile + "/Data/StartDownloadJsons/";
        }

        /// <summary>
        /// Returns the CompleteJsons folder, creating it if it is missing. IsExistsJson looks here,
        /// so a file counts as complete only when it is in this folder.
        /// </summary>
        public static string GetJsonDownLoadCompleteFile()
        {
            if (!SystemIO.IsExistsDirectory(Global.thisFile + "/Data/CompleteJsons/"))
            {
                SystemIO.SaveDirectory(Global.thisFile + "/Data/CompleteJsons/");
            }

            return Global.thisFile + "/Data/CompleteJsons/";
        }

        /// <summary>
        /// This and the following GetWeb methods return fixed relative folder names that end with a
        /// slash, ready to have a file name appended. They carry no host, so a caller must join
        /// them to a base address.
        /// </summary>
        public static string GetWebAllLessonMp3()
        {
            return "mp3/allLessonMp3/";
        }

        public static string GetWebAllLessonImg()
        {
            return "image/allLessonImg/";
        }

        public static string GetWebGoodsImg()
        {
            return "image/goods/";
        }

        public static string GetWebUserWorksAudio()
        {
            return "mp3/userWorksAudio/";
        }

        public static string GetWebAllReadMp3()
        {
            return "mp3/allReadMp3/";
        }

        public static string GetWebAllReadImg()
        {
            return "image/allReadImg/";
        }

        public static string GetWebAllReadMp4()
        {
            return "mp4/allReadMp4/";
        }

        public static string GetWebUserHeadImg()
        {
            return "image/userHeadImg/";
        }

        public static string GetWebFirmImg()
        {
            return "image/organizationImg/";
        }

        public static string GetWebReadCoverImg()
        {
            return "image/readCoverImg/";
        }

        public static string GetWebActivityListImg()
        {
            return "image/h5Resource/activityListImg/";
        }

        public static string GetWebTaskIcon()
        {
            return "image/taskIcon/";
        }

        public static string GetWebPrizeIcon()
        {
            return "image/prizeIcon/";
        }

        public static string GetWebTeachersCommentMp3()
        {
            return "mp3/teachersCommentMp3/";
        }

        public static string GetWebAdvertisementImgStartImg()
        {
            return "image/advertisementImg/startImg/";
        }

        public static string GetWebAdvertisementImgPopupImg()
        {
            return "image/advertisementImg/popupImg/";
        }

        public static string GetWebVipImg()
        {
            return "image/vipImg/";
        }

        /// <summary>
        /// The platform segment is fixed, so this returns the same folder whatever device runs the
        /// code.
        /// </summary>
        public static string GetWebSpine()
        {
            return "spine/android/";
        }

        /// <summary>
        /// Makes a timestamp fit for use in a file or folder name by replacing '-' with '0', 'T'
        /// with '1' and ':' with '2'. For example, "12-34T56:78" becomes "12034156278". Because the
        /// replacement characters are digits that may already be present, the result cannot be
        /// turned back into the input. A null argument throws on the first Replace.
        /// </summary>
        public static string GetTimeStint(string time)
        {
            time = time.Replace("-","0");
            time = time.Replace("T", "1");
            time = time.Replace(":", "2");
            return time;
        }

        /// <summary>
        /// This and the following GetBD methods return fixed relative names for local storage
        /// folders. Some end with a slash (GetBDSongMP3) and some do not (GetBDSongMP4,
        /// GetBDBookMP3), so code that joins them to a file name must add a separator where one is
        /// missing.
        /// </summary>
        public static string GetBDCoverImg()
        {
            return "CoverImg";
        }

        public static string GetBDGoodsImg()
        {
            return "Goods";
        }

        public static string GetBDUserImg()
        {
            return "UserImg";
        }

        public static string GetBDFirmImg()
        {
           return "FirmImg";
        }

        public static string GetBDActivityImg()
        {
           return "ActivityImg";
        }

        /// <summary>
        /// The returned name is used as spelled here, so any code reading or writing this folder
        /// must use the same spelling.
        /// </summary>
        public static string GetBDTeacherRecord()
        {
            return "TearchReaord";
        }

        public static string GetBDAdvertisementImg()
        {
            return "AdvertisementImg";
        }

        public static string GetBDVipMesImageFile()
        {
            return "VIPImg";
        }

        public static string GetBDSongMP3()
        {
            return "Song/mp3/";
        }

        public static string GetBDAlbumMP3()
        {
            return "Album/mp3/";
        }

        public static string GetBDSongMP4()
        {
            return "Song/mp4";
        }

        public static string GetBDBookMP3()
        {
            return "Book/mp3";
        }

        /// <summary>
        /// Unlike most of its neighbours, this one has two levels and a trailing slash.
        /// </summary>
        public static string GetBDUserWorksAudio()
        {
           return "userMp3/userWorksAudio/";
        }

    #region
        /// <summary>
        /// The Book and Lesson names in this region all lack a trailing slash.
        /// </summary>
        public static string GetBDBookImage()
        {
            return "Book/image";
        }
        
        public static string GetBDBookSpine()
        {
            return "Book/spine";
        }
        
        public static string GetBDBookFace()
        {
            return "Book/Face";
        }

        public static string GetBDLessonMP3()
        {
            return "Lesson/mp3";
        }
        
        public static string GetBDLessonImage()
        {
            return "Lesson/image";
        }
        
        public static string GetBDLessonSpine()
        {
            return "Lesson/spine";
        }
    #endregion

        /// <summary>
        /// Checks for the completed file named readNumber + "_v" + version + ".json". For example,
        /// "R7" and 3 give ".../CompleteJsons/R7_v3.json". A new version number therefore makes an
        /// older file count as missing. The check also creates the CompleteJsons folder if it is
        /// absent.
        /// </summary>
        public static bool IsExistsJson(string readNumber,int readJsonVersion)
        {
            return SystemIO.IsExistsFile(GetJsonDownLoadCompleteFile() + readNumber + "_v" + readJsonVersion + ".json");
        }

        /// <summary>
        /// Same file name as IsExistsJson, but checked in the StartDownloadJsons folder, so the two
        /// together tell started and completed files apart for one reading and version.
        /// </summary>
        public static bool IsDownLoadJson(string readNumber, int readJsonVersion)
        {
            return SystemIO.IsExistsFile(GetJsonDownLoadFile() + readNumber + "_v" + readJsonVersion + ".json");
        }

        /// <summary>
        /// Checks for "json.json" in a per-work folder nested as userId/readNumber/worksId/time
        /// under Data. For example, 5, "R7", 9, "t" gives ".../Data/5/R7/9/t/json.json". Because it
        /// goes through GetDownLoadFileDirectory, merely checking creates that folder.
        /// </summary>
        public static bool IsWorkExistsJson(long userId, string readNumber,int worksId, string time)
        {
            return SystemIO.IsExistsFile(GetDownLoadFileDirectory(userId + "/" + readNumber + "/" + worksId + "/" + time) + "json.json");
        }

        /// <summary>
        /// Joins the four values with no separator into one file name in StartDownloadJsons. For
        /// example, 5, "R7", 9, "t" gives "5R79t.json". The layout is flat, unlike the nested
        /// folders used by IsWorkExistsJson.
        /// </summary>
        public static bool IsWorkDownLoadJson(long userId, string readNumber, int worksId, string time)
        {
            return SystemIO.IsExistsFile(GetJsonDownLoadFile() + userId +  readNumber + worksId + time + ".json");
        }
    }
}
