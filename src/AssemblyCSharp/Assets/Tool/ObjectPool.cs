/*
 * Keeps GameObjects pooled per ResType and hands them out active. Add first prunes destroyed
 * objects and emptied types. It then takes a new list from Singleton<ResManager>.Instance.AddRes
 * for an unseen type, reuses inactive pooled objects, or asks AddRes for the shortfall and adopts
 * the list it returns. Close deactivates the live objects of a type, which lets a later Add reuse
 * them; objects leave the pool only once destroyed.
 */
using AssemblyCSharp.Assets.MVC;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp.Assets.Tool
{
    /// <summary>
    /// 虽然是单例，但是这个对象主要是调用者，放的对象是Singleton<ResManager>数据绑定在Mono上的
    /// </summary>
    public class ObjectPool : Singleton<ObjectPool>
    {
        /// <summary>
        /// 对象池
        /// 这么使用Dictory的好处是因为会查找对象，排除有可能有相同对象，但是里面有public的List对象，添加对象，查找List是有序的
        /// </summary>
        private Dictionary<ResType, List<GameObject>> gamePool = new Dictionary<ResType, List<GameObject>>();

        private List<ResType> resTypes;
        /// <summary>
        /// 把字典中不用的值和键从Dictionary缓存中去除掉
        /// </summary>
        void TestGameOBjectNull()
        {
            //内部对象可能已被销毁，所以先取出所有类型
            resTypes = new List<ResType>(gamePool.Keys);
            //从ALL类型列表中遍历
            foreach (ResType t in resTypes)
            {
                //从ALL类型列表中遍历到的，后面类型的List对象->从后往前遍历
                for (int i = gamePool[t].Count - 1; i >= 0; i--)
                {
                    // Unity's == treats a destroyed object as null, so such entries are caught
                    // even though the reference remains.
                    if (gamePool[t][i] == null)
                    {
                        //然后移除掉因为销毁而变为fake了的Object对象
                        gamePool[t].Remove(gamePool[t][i]);
                    }
                }

                // An emptied type is dropped, so the next Add treats it as unseen and asks AddRes
                // for a fresh list.
                if (gamePool[t].Count == 0)
                {
                    //如果移除完了，直接就把当前的Obj的ALL类型remove掉
                    gamePool.Remove(t);
                }
            }

        }
        /// <summary>
        /// 添加对象到字典
        /// </summary>
        /// <param name="type"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public List<GameObject> Add(ResType type,int num)
        {
            // Returns a new empty list before pruning, and nothing is cached.
            if (num == 0)
            {
                return new List<GameObject>();
            }
            //测试gameObject是否为Fake  null,然后remove掉
            TestGameOBjectNull();
            //缓存的List和通过Manager重新生成的List
            List<GameObject> values = null;
            List<GameObject> wailtObjs = new List<GameObject>();
            //这个是准备用来供给外部进入使用的对象
            List<GameObject> willUseObjs = new List<GameObject>();
            //如果没有找到管理者中生成过的该类型的对象就调用管理者创建对象
            if (!gamePool.TryGetValue(type, out values))
            {
                // For an unseen type, the list from AddRes is both cached and returned, so the
                // caller holds the pool's own list.
                values = Singleton<ResManager>.Instance.AddRes(type, num);
                //在这里所有的对象都是不显示的状态，但是意图是显示状态
                for (int j = 0; j < values.Count; j++)
                {
                    values[j].gameObject.SetActive(true);
                }
                //把当前生成的List添加进字典
                gamePool.Add(type, values);

                return values;
            }

            //查找缓存List中未激活、可供使用的对象
            for (int i = 0; i < values.Count; i++)
            {
                // activeSelf false marks an object as free, and Close is what sets it.
                if (!values[i].activeSelf)
                {
                    wailtObjs.Add(values[i]);
                }
            }
            //发现Manager的List中有可供使用的对象，把这个对象添加到Pool的准备返回的List中
            if (wailtObjs.Count >= num)
            {
                // Example: with 5 pooled, 3 inactive and num 2, the first two inactive objects are
                // activated and returned.
                for (int j = 0; j < num; j++)
                {
                    wailtObjs[j].SetActive(true);
                    willUseObjs.Add(wailtObjs[j]);
                }
            }
            //发现该Manager生成的All的List中没有可供使用的对象，就需要通过Manager再创建对象
            else
            {
                // Only the shortfall is requested; for example, 2 free with num 5 asks for 3. The
                // cached list is replaced by what AddRes returns, and every inactive object in it
                // is activated and returned, so the count follows that list rather than num.
                values = Singleton<ResManager>.Instance.AddRes(type, num - wailtObjs.Count);
                //然后刷新Pool缓存的List
                gamePool[type] = values;
                //再次在Pool的缓存List当中查找符合要求的Object添加进容器List
                for (int k = 0; k < values.Count; k++)
                {
                    if (!values[k].activeSelf)
                    {
                        values[k].SetActive(true);
                        willUseObjs.Add(values[k]);
                    }
                }
            }
            return willUseObjs;

        }
        /// <summary>
        /// 关闭Object Type list 中的每一个对象
        /// </summary>
        /// <param name="type"></param>
        public void Close(ResType type)
        {
            List<GameObject> values = null;
            // An unknown type does nothing; the objects stay pooled, so Add can reactivate them.
            if (gamePool.TryGetValue(type, out values))
            {
                for (int i = 0; i < values.Count; i++)
                {
                    // Destroyed entries are skipped here, and only Add prunes them.
                    if (values[i] != null)
                    {
                        values[i].SetActive(false);
                    }
                }

            }
        }
    }
}
