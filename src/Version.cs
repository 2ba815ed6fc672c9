/*
 * Response shapes used by the client. BaseData carries code, msg and jsonString, and most types
 * here extend it with their own payload: version info per platform, a captcha, a login token,
 * organizations, class plans and user info. AudioData, UpLoadAudioData and UpLoadShareData are
 * plain records for audio and upload data. GetInfoData turns its role-name strings into Identity
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fields every derived response shares; derived types add a data, rows or token payload next to
/// them.
/// </summary>
public class BaseData
{
    public int code { get; set; }
    public string msg { get; set; }
    public string jsonString { get; set; }
}
public class Version : BaseData
{
    public VersionData data { get; set; }

    /// <summary>
    /// Holds separate version records for iOS and Android, so a caller reads the one for its own
    /// platform.
    /// </summary>
    public class VersionData
    {
        public VersionInfo iosVersionInfo { get; set; }

        public VersionInfo androidVersionInfo { get; set; }
    }
    public class VersionInfo
    {
        public int id { get; set; }
        public string versionNumber { get; set; }
        public int updateType { get; set; }
        public string downloadUrl { get; set; }
        public string updateMessage { get; set; }
        public string updatePlatform { get; set; }
        public string createTime { get; set; }
    }
}
public class CaptchaImageData:BaseData
{
    public string img { get; set; }
    public string uuid { get; set; }
}

public class LoginData : BaseData
{
    public string token { get; set; }
}
/// <summary>
/// Uses public fields rather than properties, unlike most other types here.
/// </summary>
public class AudioData
{
    public string cnText;
    public string enText;
    public string audio;
    public string recordWav;
    public string text;

    public bool isOpen;
}
public class UpLoadAudioData
{
    public string files { get; set; }

    public string readNumber { get; set; }

    public int worksStage { get; set; }

    public int worksId { get; set; }

    public int audioStage { get; set; }

    public float playTime { get; set; }
}
public class UpLoadShareData
{
    public string files { get; set; }
    public int type { get; set; }
    public string fileName { get; set; }
}



public class FirmData : BaseData
{
    public int total { get; set; }

    public List<FirmInfo> rows { get; set; }

    public class FirmInfo
    {
        public object searchValue { get; set; }
        public object createBy { get; set; }
        public string createTime { get; set; }
        public object updateBy { get; set; }
        public string updateTime { get; set; }
        public object remark { get; set; }
        public object dataScope { get; set; }
        public object @params { get; set; }
        public int organizationId { get; set; }
        public string organizationName { get; set; }
        public string organizationAddress { get; set; }
        public string organizationTelephone { get; set; }
        public string organizationLinkman { get; set; }
        /// <summary>
        /// A file name, not a path: IdentityView appends it to the local firm image directory or to
        /// the web firm image base.
        /// </summary>
        public string organizationImg { get; set; }
        public int status { get; set; }
        public int commentStatus { get; set; }
        public int checkStatus { get; set; }
    }

}
public class ClassPlanData : BaseData
{
    public int total { get; set; }

    public List<ClassPlanUnit> rows { get; set; }
    
    public class ClassPlanUnit 
    {
        //是否解锁
        public bool isLock { get; set; }

        public int planUnit { get; set; }

        public List<ClassPlanInfo> studyPlanList { get; set; }
    }

    public class ClassPlanInfo
    {
        /// <summary>
        /// id is an object, so its concrete type depends on the parsed value.
        /// </summary>
        public object id { get; set; }
        /// <summary>
        /// 任务名称
        /// </summary>
        public string planType { get; set; }
        /// <summary>
        /// 任务进度
        /// </summary>
        public string planText { get; set; }
        /// <summary>
        /// 绘本Id
        /// </summary>
        public string taskReadNumber { get; set; }
    }
}
public class GetInfoData : BaseData
{
    /// <summary>
    /// user holds the full account with its own roles list of RolesData, while roles here is a
    /// plain list of role-name strings.
    /// </summary>
    public UserInfo user { get; set; }

    public List<string> permissions { get; set; }

    public List<string> roles { get; set; }

    private List<Identity> _identity = new List<Identity>();

    public List<Identity> identitys
    {
        get 
        {
            // Clears and refills the single _identity list on every read, so any list returned
            // earlier changes too; every read returns the same instance.
            _identity.Clear();

            // roles must not be null, or the loop throws.
            for (int i = 0; i < roles.Count; i++)
            {
                // Matches exact names and skips any others, keeping order and duplicates:
                // ["teacher", "x", "admin"] gives [teacher, admin].
                switch (roles[i])
                {
                    case "admin":
                        _identity.Add(Identity.admin);
                        break;
                    case "adminteacher":
                        _identity.Add(Identity.adminteacher);
                        break;
                    case "layoutteacher":
                        _identity.Add(Identity.layoutteacher);
                        break;
                    case "teacher":
                        _identity.Add(Identity.teacher);
                        break;
                    default:
                        break;
                }
            }

            return _identity;
        }
    }
}
