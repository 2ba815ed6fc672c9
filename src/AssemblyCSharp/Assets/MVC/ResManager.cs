/*
 * A thin wrapper keyed by ResType. AddRes passes type and num to OpenTs, then returns GetTs's
 * list; CloseRes forwards to CloseTs.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AssemblyCSharp.Assets.MVC
{
    public class ResManager : BaseManager<ResType>
    {
        public List<GameObject> AddRes(ResType type, int num)
        {
            OpenTs(type, num);
            return GetTs(type);
        }

        public void CloseRes(ResType type)
        {
            CloseTs(type);
        }
    }
}
