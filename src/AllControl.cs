using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class AllControl : MonoBehaviour
{
    /// <summary>
    /// Pages of the year, month and day pickers; each one holds a "Text" template child that is
    /// cloned once per entry.
    /// </summary>
    public ScrollTool.FScrollPage m_Year;   //年翻页
    public ScrollTool.FScrollPage m_Month;  //月翻页
    public ScrollTool.FScrollPage m_Day;    //日翻页

    private int Curyear = 0;         //当前年
    private int Curmonth = 0;        //当前月
    private int CurDay = 0;          //当前日
    public float size;
    private System.Action<string> action; //回调
    /// <summary>
    /// 实例化默认时间
    /// </summary>
    /// <param name="_y">年</param>
    /// <param name="_m">月</param>
    /// <param name="_d">日</param>
    public void show(int _y, int _m, int _d,Action<string> _action)
    {
        ControlYear(_y);
        ControlMonth(_m, _d);
        action = _action;
    }
    /// <summary>
    /// Picker labels carry a 年/月/日 suffix that has to be stripped before int.Parse; text that is
    /// not numeric throws.
    /// </summary>
    public void SetYear(string _str)
    {
        _str = _str.Replace("年", "");
        
        Curyear = int.Parse(_str);
        // Changing the year or month rebuilds the day list, so February of a leap year gets its
        // 29th day.
        ControlDay(Curyear, Curmonth);
    }
    public void SetMonth(string _str)
    {
        _str = _str.Replace("月", "");
        Curmonth = int.Parse(_str);
        ControlDay(Curyear, Curmonth);
    }
    public void SetDay(string _str)
    {
        _str = _str.Replace("日", "");
        CurDay = int.Parse(_str);
    }

    public void ControlYear(int _Curyear)
    {
        // The template child is destroyed after cloning, so this block only runs the first time;
        // later calls do nothing and leave Curyear unchanged.
        if (m_Year.transform.Find("Text"))
        {
            GameObject obj = m_Year.transform.Find("Text").gameObject;
            for (int i = 0; i < 10; i++)
            {
                Instantiate(obj, m_Year.transform).GetComponent<Text>().text = (DateTime.Now.Year + i).ToString() + "年";
            }
            DestroyImmediate(obj);
            // Items are ordered from the current year, so the item index is the year minus this
            // year; e.g. 2026 in 2024 selects item 2.
            int year = _Curyear - DateTime.Now.Year;
            m_Year.Init(year, 0);
            Curyear = _Curyear;
        }

    }

    public void ControlMonth(int _CurMonth, int _day)
    {
        if (m_Month.transform.Find("Text"))
        {
            GameObject obj = m_Month.transform.Find("Text").gameObject;
            for (int i = 0; i < 12; i++)
            {
                Instantiate(obj, m_Month.transform).GetComponent<Text>().text = (i + 1).ToString() + "月";
            }
            DestroyImmediate(obj);
            
            // Month items are 0-based indices: month 3 is item 2.
            m_Month.Init(_CurMonth - 1, 0);
            Curmonth = _CurMonth;
            ControlDay(Curyear, Curmonth, _day);
        }
    }

    /// <summary>
    /// Makes the number of visible day items match DaysInMonth: it clones extra items when the list
    /// is shorter and hides or re-shows trailing items when it is longer. Passing day = 0 keeps the
    /// current selection.
    /// </summary>
    public void ControlDay(int year, int month, int day = 0)
    {
        int days = System.DateTime.DaysInMonth(year, month);
        int childCount = m_Day.transform.childCount;
        int activeCount = childCount;
        for (int j = 0; j < m_Day.transform.childCount; j++)
        {
            if (!m_Day.transform.GetChild(j).gameObject.activeSelf)
            {
                activeCount--;
            }
        }
        int toAdd = days - childCount;
        // If only one child exists it is the unfilled template, so every day is cloned from it and
        // the template is then destroyed; e.g. 31 days with 1 child gives toAdd = 31.
        if (childCount == 1)
        {
            toAdd++;
        }
        float m_y = m_Day.transform.GetChild(0).localPosition.y;

        if (toAdd > 0)
        {
            GameObject obj = m_Day.transform.GetChild(0).gameObject;
            int tcount = childCount;
            if (childCount == 1)
            {
                tcount--;
            }
            for (int i = 0; i < toAdd; i++)
            {
                Instantiate(obj, m_Day.transform).GetComponent<Text>().text = (i + 1 + tcount).ToString() + "日";
            }
            if (childCount == 1)
            {
                DestroyImmediate(obj);
            }
        }
        else
        {
            // activeCount counts only the active items; a positive difference re-enables hidden
            // items, a negative one hides items from the end.
            var change = days - activeCount;
            if ((days - activeCount) >= 0)
            {
                for (var i = 0; i < change; i++)
                {
                    m_Day.transform.GetChild(activeCount + i).gameObject.SetActive(true);
                }
            }
            else
            {
                change = Mathf.Abs(change);
                bool selectionHidden = false;
                for (var i = 0; i < change; i++)
                {
                    // If the selected day is hidden, for example the 31st when switching to a
                    // 30-day month, the selection moves to the last day still visible and the
                    // scroll offset is moved back by change * size.
                    if (m_Day.NowItemID == (activeCount - 1) - i)
                    {
                        selectionHidden = true;
                    }
                    m_Day.transform.GetChild((activeCount - 1) - i).gameObject.SetActive(false);
                }
                if (selectionHidden)
                {
                    string newStr = m_Day.transform.GetChild((activeCount - 1) - change).GetComponent<Text>().text;
                    newStr = newStr.Replace("日", "");
                    m_Day.NowItemID = int.Parse(newStr) - 1;
                    m_y -= change * size;
                }
            }
        }

        // An explicit day always wins over the adjusted selection.
        if (day != 0)
        {
            m_Day.NowItemID = day - 1;
        }
        CurDay = m_Day.NowItemID + 1;
        m_Day.Init(m_Day.NowItemID, m_y);
    }

    /// <summary>
    /// Sends the date as yyyy-MM-dd with a zero-padded month and day, e.g. 2024-03-07.
    /// </summary>
    public void confirmButton()
    {

        string tempMonth = Curmonth.ToString();
        string tempDay = CurDay.ToString();
        if (Curmonth < 10)
        {
            tempMonth = "0" + Curmonth;
        }
        if (CurDay < 10)
        {
            tempDay = "0" + CurDay;
        }
        if (action!=null)
        {
            action.Invoke(Curyear + "-" + tempMonth + "-" + tempDay);
        }
        // This age value is computed here and never used or passed on.
        int age = DateTime.Now.Year - Curyear;
        if (Curmonth >= DateTime.Now.Month)
        {
            if (CurDay >= DateTime.Now.Day)
            {
                age -= 1;
            }
        }
        gameObject.SetActive(false);
    }
    public void QUxiaoButton()
    {
        gameObject.SetActive(false);
    }


}
