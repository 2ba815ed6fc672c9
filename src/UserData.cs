using System;
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;

/// <summary>
/// 声明最后的用户数据
/// </summary>
public class UserData : DDOLSingleton<UserData>
{
    //用户信息
    public UserInfo user
    {
        get;set;

    }


    //身份类型
    public Identity thisIdentity = Identity.none;

    //根据id获取机构
    public FirmData.FirmInfo GetFirm(int _id)
    {
        for (int i = 0; i < firmData.Count; i++)
        {
            if (firmData[i].organizationId == _id)
                return firmData[i];
        }
        return null;
    }

    //更新机构信息
    public void UpDateFirm(Action _return = null ,bool _bool = false)
    {
        if (firmData == null)
            _bool = true;
        if(_bool)
        {
            WWWJson.Instance.WWWGetJson<FirmData>(UIType.Firm_FirmTool, NetWork.OrganizationList, "", (FirmData json) =>
            {
                if (json.code == 200)
                {
                    firmData = json.rows;
                    if (_return != null)
                        _return();
                }
            });
        }
        else
        {
            if (_return != null)
                _return();
            return;
        }
    }




    /// <summary>
    /// 我的机构
    /// </summary>
    public int thisFirmId;
    /// <summary>
    /// 机构数据集
    /// </summary>
    public List<FirmData.FirmInfo> firmData;


    /// <summary>
    /// 课程数据集
    /// </summary>
    public List<StageData.LevelInfo> courseData;


    //更新课程信息s
    public void UpDateCourse(Action _return = null, bool _bool = false)
    {
        if (courseData == null)
            _bool = true;
        if (_bool)
        {
            WWWJson.Instance.WWWGetJson<StageData>(UIType.Firm_FirmTool, NetWork.GetStageStructure, "", (StageData json) =>
            {
                if (json.code == 200)
                {
                    courseData = json.data;
                    if (_return != null)
                        _return();
                }
            });
        }
        else
        {
            if (_return != null)
                _return();
            return;
        }
    }

}


public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
            {
                Add(key, new Dictionary<T2, T3>());
            }
            Dictionary<T2, T3> dic;
            TryGetValue(key, out dic);
            return dic;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> dic;
        TryGetValue(key1, out dic);
        if (dic == null)
            return false;
        return dic.ContainsKey(key2);
    }
}
