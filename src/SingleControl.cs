/*
 * A scroll picker over seven fixed duration labels. Control clones the "Text" template child once
 * for each label, destroys the template, and then sets the scroll page to a one-based index.
 * SetTime records the picked label, and confirmButton passes that label to the callback and hides
 * the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
public class SingleControl: MonoBehaviour
{
    public ScrollTool.FScrollPage m_time;   //时间翻页
    /// <summary>
    /// This is the value confirmButton returns. Only SetTime changes it, so show's index does not.
    /// </summary>
    private string timeStr = "30分钟";//当前选中
    private List<string> times = new List<string> { "30分钟", "45分钟", "1小时", "1.5小时", "2小时", "4小时","从不" };

    private int Curtime = 0;        //当前时间
    public float size;
    private System.Action<string> action; //回调
    /// <summary>
    /// 实例化默认时间
    /// </summary>
    /// <param name="_m">默认选项</param>
    /// <param name="_action">回调</param>
    public void show(int _m,Action<string> _action)
    {
        Control(_m);
        action = _action;
    }
    public void SetMonth(string _str)
    {
        // The string must be numeric, or int.Parse throws.
        Curtime = int.Parse(_str);
        Control(Curtime);
    }
    public void SetTime(string _str)
    {
        timeStr = _str;
    }
    public void Control(int _CurMonth)
    {
        // Clones are named "Text(Clone)", so only the first call finds the template. Later calls,
        // such as the one from SetMonth, change nothing.
        if (m_time.transform.Find("Text"))
        {
            GameObject obj = m_time.transform.Find("Text").gameObject;
            for (int i = 0; i < times.Count; i++)
            {
                Instantiate(obj, m_time.transform).GetComponent<Text>().text = times[i];
            }
            DestroyImmediate(obj);
            // The index is one-based, so show(1, ...) selects "30分钟" at item 0.
            m_time.Init(_CurMonth - 1, 0);
            Curtime = _CurMonth;
        }
    }

    public void confirmButton()
    {

        if (action != null)
        {
            action.Invoke(timeStr);
        }
        gameObject.SetActive(false);
    }
    public void QUxiaoButton()
    {
        gameObject.SetActive(false);
    }


}
