/*
 * Describes one line of book content, with text, audio, image and recording file names, plus
 * detail entries. Each detail entry's underscore-separated location string is turned by GetFrame
 * into a position and either a size or a scale.
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using UnityEngine;

public class BookJson
{
    public string answer { get; set; }
    public string book_id { get; set; }
    public string brunch { get; set; }
    public string description { get; set; }
    /// <summary>
    /// Detail entries attached to this line; each carries its own location string for GetFrame.
    /// </summary>
    public List<BookJsondetails> details { get; set; }
    public string image { get; set; }
    public string input { get; set; }
    public int isNew { get; set; }
    public string learn { get; set; }
    public string line { get; set; }
    public string line_id { get; set; }
    public string main { get; set; }
    public string music { get; set; }
    public string page { get; set; }
    public string sound_cn { get; set; }
    public string sound_en { get; set; }
    public string subtitle_cn { get; set; }
    public string subtitle_en { get; set; }
    public string imageFile { get; set; }
    public string userFile { get; set; }
    public string soundCnFile { get; set; }
    public string soundEnFile { get; set; }
    public string recordFile { get; set; }
    public string recordTempFile { get; set; }

    public string speaker { get; set; }

    public string speaker_face { get; set; }

    public string notes { get; set; }
    public string sound_note { get; set; }

    public class BookJsondetails
    {
        public string audioName { get; set; }
        public string detailType { get; set; }
        public string fileName { get; set; }
        public string isShow { get; set; }
        public string location { get; set; }
        public string playEnd { get; set; }
        public string playNumber { get; set; }
        public string viewId { get; set; }
        public List<string> cards { get; set; }
        /// <summary>
        /// 特效名
        /// </summary>
        public string specialEffectsName { get; set; }
        /// <summary>
        /// Splits location on underscores: exactly four parts give a box, and any other count is
        /// read as a position plus a scale. For "10_20_300_400", pos is (10,20), size is (300,400)
        /// and scale is 1; for "10_20_1.5", pos is (10,20), size is zero and scale is 1.5.
        /// </summary>
        public void GetFrame(out Vector2 pos, out Vector2 size, out float scale)
        {
            var arr = location.Split('_');
            if (arr.Length == 4)//方形
            {
                pos = new Vector2(float.Parse(arr[0]), float.Parse(arr[1]));
                size = new Vector2(float.Parse(arr[2]), float.Parse(arr[3]));
                scale = 1;
            }
            else
            {
                // This branch needs at least three parts, because arr[2] throws with fewer. Any
                // non-numeric part makes float.Parse throw, and parts after the third are ignored
                // here.
                pos = new Vector2(float.Parse(arr[0]), float.Parse(arr[1]));
                size = new Vector2(0, 0);
                scale = float.Parse(arr[2]);
            }
        }
    }

}
