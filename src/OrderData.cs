/*
 * Paged order list made of a total plus rows. Each row holds a work id, a reading number, a level,
 * a unit, a type and an embedded user record, and derives courseType from the loosely typed
 * readType.
 */
using System.Collections.Generic;

/// <summary>
/// 订单查看信息
/// </summary>
public class OrderData : BaseData
{
    public int total { get; set; }

    /// <summary>
    /// Rows returned for this request; courseType on each row works only when readType is set.
    /// </summary>
    public List<RowData> rows { get; set; }

    public class RowData
    {
        public int listId { get; set; }
        public bool isShow;
        /// <summary>
        /// 绘本
        /// </summary>
        public int worksId { get; set; }
        /// <summary>
        /// 用户
        /// </summary>
        public long userId { get; set; }
        /// <summary>
        /// 精读编号
        /// </summary>
        public string readNumber { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        public int readLevel { get; set; }
        /// <summary>
        /// 精读单元
        /// </summary>
        public object readUnit { get; set; }
        /// <summary>
        /// 精读类型
        /// </summary>
        public object readType { get; set; }
        
        public RowUserInfo baseUser { get; set; }

        /// <summary>
        /// 课程类型
        /// </summary>
        public CourseType courseType { 
            // Converts readType through its string form, so 2 or "2" becomes (CourseType)2. A null
            // readType throws NullReferenceException and non-integer text throws FormatException,
            // on every read.
            get { return (CourseType)int.Parse(readType.ToString()); } 
        }
        /// <summary>
        /// 课程标题
        /// </summary>
        public string readCnName { get; set; }

        public string createTime { get; set; }
    }

    /// <summary>
    /// Nested user record; its id is text here, while userId on the row is a long.
    /// </summary>
    public class RowUserInfo
    {
        public string id { get; set; }
        public object machineId { get; set; }
        public string userPhone { get; set; }
        public string userName { get; set; }
        public string userSex { get; set; }
        public string userAge { get; set; }
        public string userBirthday { get; set; }
        public string userAddress { get; set; }
        public string createTime { get; set; }
        public string updateTime { get; set; }
        public string userHeadImg { get; set; }
        public int userCoin { get; set; }
        public int userGoldBean { get; set; }
        public int writeInvitationCode { get; set; }
        public int shareStatus { get; set; }
        public int userNumber { get; set; }
        public int userShell { get; set; }
        public int userStatus { get; set; }
        public string userStatusText { get; set; }
        public int commentTicket { get; set; }
    }
}
