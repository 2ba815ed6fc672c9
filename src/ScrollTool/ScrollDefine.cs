using UnityEngine;

namespace ScrollTool
{
    /// <summary>
    /// 滑动方向
    /// </summary>
    public enum FSlideType
    {
        Horizontal,//横向滚动
        Vertical,//纵向滚动
    }

    /// <summary>
    /// 日期等选择类型
    /// </summary>
    public enum dateType
    {
        [Header("年龄选择")]
        Year,//年龄选择
        [Header("月份选择")]
        Month,//月份选择
        [Header("月份选择")]
        Day,//日选择
        [Header("性别")]
        Gender,//性别
        [Header("学段年级选择")]
        Stage,//学段年级选择
    }
}
