/*
 * Holds one scroll item's RectTransform with a count ID and its current and previous 2D positions.
 * The constructor sets all four together, and they stay public for callers to update.
 */
using UnityEngine;

namespace ScrollTool
{
    public class FScollObject
    {
        public RectTransform rectTransform;

        public int countID;
        public Vector2 postion;
        public Vector2 lastpostion;
        public FScollObject(RectTransform rt, int countid, Vector2 pos, Vector2 lpos)
        {
            rectTransform = rt;
            countID = countid;
            postion = pos;
            lastpostion = lpos;
        }
    }
}
