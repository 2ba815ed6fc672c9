/*
 * A MonoBehaviour singleton on which other classes start coroutines and add AudioSources. Pausing
 * the app sets Time.timeScale to 0, and resuming sets it to 1.
 */
using UnityEngine;

namespace AssemblyCSharp.Assets.MVC
{
    /// <summary>
    /// 用来实现协程（依附于MY_DataCache上），提供公共的方法来执行协程
    /// </summary>
    public class CoroutineController : DDOLSingleton<CoroutineController>
    {

        private void OnApplicationPause(bool pause)
        {
            if (pause) {
                //时间停止
            
                Time.timeScale = 0f;
            }
            else {
                Time.timeScale = 1;
            }
        }

    }
}
