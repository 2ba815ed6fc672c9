/*
 * Paged student list whose entries carry contact details, a display name that prefers the remark,
 * and a list of class records.
 */
using System.Collections.Generic;

public class StudentData : BaseData
{
    public int total { get; set; }

    public List<StudentInfo> rows { get; set; }

    public class StudentInfo
    {
        public long id { get; set; }
        
        public long userId { get; set; }

        public string userPhone { get; set; }

        public string userName { get; set; }

        public string remark { get; set; }

        /// <summary>
        /// Returns remark when it has text, otherwise userName: a remark of "A1" gives "A1", and a
        /// null or empty remark gives userName.
        /// </summary>
        public string remarkName { get { if (!string.IsNullOrEmpty(remark)) return remark; else return userName; } }
        
        public string userSex { get; set; }

        public string userAge { get; set; }

        public string userHeadImg { get; set; }
        public string createTime { get; set; }

        /// <summary>
        /// Both lists hold untyped objects, so their contents have no fixed shape here.
        /// </summary>
        public List<object> unlockCourseList { get; set; }

        public List<object> classEndList { get; set; }

        public List<ClassInfo> classInfoList { get; set; }

        public class ClassInfo
        {
            public int id { get; set; }

            public string className { get; set; }

            public int classReadLevel { get; set; }

            public int classTeacherId { get; set; }

            public string classTeacherName { get; set; }

            public int classStartsStatus { get; set; }

            public object classSchedule { get; set; }
        }
    }
}
