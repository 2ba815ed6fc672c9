/*
 * Holds two static helpers. Flag_ExternScreen compares the running device's model name against
 * phoneList, which must be filled before the first call. GetIndexRandomNum returns every integer
 * from minValue up to maxValue minus one, in shuffled order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp.Assets.MVC
{
    /// <summary>
    /// 适配  
    ///  建议一开始调用它，比如在Login脚本的时候
    /// </summary>
    public class Adaptation
    {
        /// <summary>
        /// 需要特殊适配的手机列表
        /// </summary>
        public static List<string> phoneList;

        /// <summary>
        /// 是否需要适配
        /// true为有刘海屏和尾部导航栏的
        /// flase为没有的
        /// </summary>
        public static bool Flag_ExternScreen()
        {
            string deviceModel = SystemInfo.deviceModel;

            for (int i = 0; i < phoneList.Count; i++)
            {
                // Only a match under string.CompareTo returns true; an empty list returns false.
                if (deviceModel.CompareTo(phoneList[i]) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #region 随机数

        /// <summary>
        ///滚动下载图片要用的的随机数
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public static int[] GetIndexRandomNum(int minValue, int maxValue)
        {
            System.Random random = new System.Random();

            int num = Mathf.Abs(maxValue - minValue);
            int range = num;
            int[] arry1 = new int[num];
            int[] arry2 = new int[num];
            int count = 0;
           
                for (int i = minValue; i < maxValue; i++)
                {
                    arry1[count] = i;
                    count++;
                }
            
            // Each pass takes the value at a random live index and moves the last live value into
            // that slot, so no value repeats: with 3 and 6, drawing index 1 from {3,4,5} yields 4
            // and leaves {3,5} live.
            for (int i = 0; i < num; i++)
            {
                int index = random.Next(0, range);
              
                arry2[i] = arry1[index];

                arry1[index] = arry1[range - 1];

                range--;
            }
            return arry2;
        }

        #endregion

    }
}
