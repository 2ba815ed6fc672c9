/*
 * Holds one record's data as settable properties: a student, a teacher record from TeacherData, a
 * JSON string, two integers and a list of audio entries. The only logic is StudentInfo's derived
 * display name.
 */
using System.Collections.Generic;

public class DetailInfo
{
    public StudentInfo userInfo { get; set; }

    public TeacherData.TeacherInfo teacherBasic { get; set; }

    public string jsonText { get; set; }

    public int readType { get; set; }

    public int ttl { get; set; }

    public List<AudioList> audioList { get; set; }

    public class AudioList
    {
        public int id { get; set; }

        public int worksId { get; set; }

        public string audioName { get; set; }

        public int audioStage { get; set; }
        
        /// <summary>
        /// The time fields are kept as strings, so no date parsing or validation happens here.
        /// </summary>
        public string playTime { get; set; }

        public string createTime { get; set; }

        public string updateTime { get; set; }
    }
    
    public class StudentInfo
    {
        public int id { get; set; }

        public long userId { get; set; }

        public string userName { get; set; }

        public string userAge { get; set; }

        public string userHeadImg { get; set; }

        public string remark { get; set; }

        /// <summary>
        /// Returns remark when it is neither null nor empty, otherwise userName, which may itself
        /// be null. For example, remark "" with userName "x" yields "x".
        /// </summary>
        public string remarkName
        {
            get
            {
                if (!string.IsNullOrEmpty(remark))
                    return remark;
                return userName;
            }
        }
    }

}
