/*
 * Delivers a named event with its arguments to every UI that UIManager currently holds whose
 * BaseUI<T> reports a matching UI type. Types are compared by their string form, so any two values
 * that print the same count as a match.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp.Assets.MVC
{
    public class BaseEvent<T> : Singleton<BaseEvent<T>>
    {
        /// <summary>
        /// 事件分发
        /// </summary>
        /// <param name="type"></param>
        /// <param name="eventName"></param>
        /// <param name="data"></param>
        public void SendEvent(T type, string eventName, params object[] data)
        {
            List<GameObject> gos = Singleton<UIManager>.Instance.GetAll();
            for (int i = 0; i < gos.Count; i++)
            {
                //向打开的UI发送消息
                BaseUI<T> winui = gos[i].GetComponent<BaseUI<T>>();
                if (winui != null)
                {
                    if (winui.GetUIType().ToString() == type.ToString())
                    {
                        winui.Receipt(eventName, data);
                    }

                }
            }

        }

    }
}
