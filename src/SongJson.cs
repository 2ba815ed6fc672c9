/*
 * One line of a song: ids, Chinese and English subtitles, time text, and file names for sound and
 * video.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SongJson
{
    public string file { get; set; }
    public string line_id { get; set; }
    public string song_id { get; set; }
    public string song_name { get; set; }
    public string sound_cn { get; set; }
    public string subtitle_cn { get; set; }
    public string subtitle_en { get; set; }
    /// <summary>
    /// time is kept as text, not as a number.
    /// </summary>
    public string time { get; set; }
    public string video { get; set; }
    public string voice_id { get; set; }

    /// <summary>
    /// 该句的音频
    /// </summary>
    public string soundEnFile { get; set; }
    /// <summary>
    /// 录音先存储的地方
    /// </summary>
    public string recordTempFile { get; set; }
}
